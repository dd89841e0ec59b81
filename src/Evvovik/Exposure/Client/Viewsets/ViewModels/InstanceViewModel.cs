/*
 * Holds one viewset instance for display: its ordered item view models, creation and last-usage
 * times, an icon, the selected item and a context menu. The constructor copies the given items
 * into its own observable Items list and only then subscribes to it. From then on, every add,
 * remove or reset is mirrored into the base class's item collection and marks the instance
 * modified. The next and previous commands move the selection through the items by OrderPosition
 * and wrap around at both ends. Submode changes are pushed down to the items, and subclasses hook
 * in through the empty virtual methods.
 */
namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Tools.Extensions;

    using Evvovik.Exposure.Client.Viewsets.Enums;
    using Evvovik.Exposure.Common.Viewsets;
    using Evvovik.Exposure.Common.Viewsets.Interfaces;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;


    /// <summary>
    /// Denotes a viewset template to be rendered in the UI.
    /// </summary>
    internal class InstanceViewModel : RenderingViewModel, IInstanceViewModel
    {
        #region Fields

        private Submode _submode;
        private ContextMenu _contextMenu;
        private DateTime _creationTimeStamp;
        private DateTime _lastUsageTimeStamp;
        private ImageSource _icon;
        private IInstanceItemViewModel _selectedViewsetItem;
        private bool _isMovementOngoing;
        private bool _isMoving;

        #endregion

        #region Properties

        /// <summary>
        /// This list hides base.Items. ViewsetItems exposes it, and HandleItemsCollectionChanged
        /// copies its changes into the base collection so the two stay in step.
        /// </summary>
        protected ObservableCollection<IInstanceItemViewModel> Items { get; } = new ObservableCollection<IInstanceItemViewModel>();

        /// <summary>
        /// Gets or sets the submode to operate in.
        /// </summary>
        public Submode Submode
        {
            get => _submode;
            // Through CompareSetRaiseProperty, the callbacks set the same value on every item that
            // is an InstanceItemViewModel and call the ReactOnSubmodeChanged hook. OfType skips
            // other IInstanceItemViewModel implementations.
            set => CompareSetRaiseProperty(ref _submode, value,
                null,
                () =>
                {
                    foreach (var item in ViewsetItems.OfType<InstanceItemViewModel>())
                    {
                        item.Submode = value;
                    }
                },
                () => Submode,
                ReactOnSubmodeChanged);
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Required for an elegant solution with Drag and Drop.")]
        public InstanceItemViewModel ViewsetItemToStartDragFor { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Required for an elegant solution with Drag and Drop.")]
        public InstanceItemViewModel ViewsetItemDragSource { get; set; }

        /// <summary>
        /// Gets or sets the image that is shown while dragging.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Required for an elegant solution with Drag and Drop.")]
        public ImageSource DraggingImage { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Required for an elegant solution with Drag and Drop.")]
        public bool IsDropValid { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceViewModel"/> class.
        /// </summary>
        public InstanceViewModel(string associatedMediaDescriptorName, Size totalSize, IReadOnlyCollection<IInstanceItemViewModel> viewsetItems, ImageSource icon)
            : base(associatedMediaDescriptorName, totalSize, viewsetItems)
        {
            // A null list leaves Items empty. The same list is also handed to the base
            // constructor.
            if (viewsetItems != null)
            {
                Items.AddRange(viewsetItems);
            }

            // Both stamps start equal, taken from local time. Only LastUsageTimeStamp has a public
            // setter to move it later.
            _creationTimeStamp = DateTime.Now;
            _lastUsageTimeStamp = CreationTimeStamp;
            _icon = icon;

            // Both commands are created once and exposed read-only. Their handlers are virtual so
            // that subclasses can change the navigation.
            GoToNextItem = new FenterixUICommand(OnGoToNextItem);
            GoToPreviousItem = new FenterixUICommand(OnGoToPreviousItem);

            // The handler is attached only after the initial AddRange, so the starting items are
            // not copied into base.Items a second time and do not set IsModified.
            Items.CollectionChanged += HandleItemsCollectionChanged;
        }

        public InstanceViewModel(IInstanceViewModel instanceViewModel)
            : this(instanceViewModel.AssociatedMediaDescriptorName, instanceViewModel.TotalSize, instanceViewModel.ViewsetItems, instanceViewModel.Icon)
        {
        }

        #endregion

        #region Protected methods

        private void HandleItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // IsModified is set for every action, including Replace and Move, before those two
            // throw below.
            IsModified = true;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.Cast<IInstanceItemViewModel>())
                    {
                        // Item change must be propagated to viewsetitems, the ObserableCollection is a different one.
                        base.Items.Add(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.Cast<IInstanceItemViewModel>())
                    {
                        // Item change must be propagated to viewsetitems, the ObserableCollection is a different one.
                        base.Items.Remove(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Item change must be propagated to viewsetitems, the ObserableCollection is a different one.
                    base.Items.Clear();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected virtual void ReactOnSubmodeChanged()
        {
        }

        protected virtual void EvaluateContextMenu()
        {
        }

        protected virtual void OnGoToNextItem()
        {
            // With no items, the selection is cleared instead of moved.
            if (ViewsetItems.Any())
            {
                if (SelectedViewsetItem == null)
                {
                    // With nothing selected, the item with the lowest OrderPosition is picked.
                    SelectedViewsetItem = ViewsetItems.OrderBy(item => item.OrderPosition).First();
                    return;
                }

                // This assumes OrderPosition values run from 1 to Count without gaps. For example,
                // with 4 items, position 4 goes to 1 and position 2 goes to 3. Single throws if no
                // item, or more than one item, has the target position.
                var nextOrderPosition = ViewsetItems.Count == SelectedViewsetItem.OrderPosition ? 1 : SelectedViewsetItem.OrderPosition + 1;
                SelectedViewsetItem = ViewsetItems.Single(item => item.OrderPosition == nextOrderPosition);
            }
            else
            {
                SelectedViewsetItem = null;
            }
        }

        protected virtual void OnGoToPreviousItem()
        {
            if (ViewsetItems.Any())
            {
                if (SelectedViewsetItem == null)
                {
                    // With nothing selected, the item with the highest OrderPosition is picked.
                    SelectedViewsetItem = ViewsetItems.OrderBy(item => item.OrderPosition).Last();
                    return;
                }

                // This mirrors the step in OnGoToNextItem. For example, with 4 items, position 1
                // goes to 4 and position 3 goes to 2. It relies on the same 1..Count numbering.
                var previousOrderPosition = 1 == SelectedViewsetItem.OrderPosition ? ViewsetItems.Count : SelectedViewsetItem.OrderPosition - 1;
                SelectedViewsetItem = ViewsetItems.Single(item => item.OrderPosition == previousOrderPosition);
            }
            else
            {
                SelectedViewsetItem = null;
            }
        }

        #endregion

        #region Implementation of IInstanceViewModel

        public DateTime CreationTimeStamp
        {
            get => _creationTimeStamp;
            protected set => CompareSetRaiseProperty(ref _creationTimeStamp, value,
                () => CreationTimeStamp);
        }

        public DateTime LastUsageTimeStamp
        {
            get => _lastUsageTimeStamp;
            set => CompareSetRaiseProperty(ref _lastUsageTimeStamp, value,
                () => LastUsageTimeStamp);
        }

        public ImageSource Icon
        {
            get => _icon;
            // Changing the icon also sets IsModified, unlike the timestamp, movement and menu
            // properties.
            protected set => CompareSetRaiseProperty(ref _icon, value,
                null,
                null,
                () => Icon,
                () => IsModified = true);
        }

        /// <summary>
        /// Redeclared with a public setter that forwards to the base property, so the size can be
        /// set through this type.
        /// </summary>
        public Size TotalSize
        {
            get => base.TotalSize;
            set => base.TotalSize = value;
        }

        /// <summary>
        /// This returns the local Items list itself, not a copy, so it reflects later changes.
        /// </summary>
        public IReadOnlyList<IInstanceItemViewModel> ViewsetItems => Items;

        public IInstanceItemViewModel SelectedViewsetItem
        {
            get => _selectedViewsetItem;
            // Besides raising the change, the callback calls Restore on whatever
            // _selectedViewsetItem holds at the point CompareSetRaiseProperty runs it. A null
            // field skips the call.
            set => CompareSetRaiseProperty(ref _selectedViewsetItem, value,
                () => _selectedViewsetItem?.Restore(),
                null,
                () => SelectedViewsetItem);
        }

        public bool IsMovementOngoing
        {
            get => _isMovementOngoing;
            protected set => CompareSetRaiseProperty(ref _isMovementOngoing, value,
                () => IsMovementOngoing);
        }

        public bool IsMoving
        {
            get => _isMoving;
            protected set => CompareSetRaiseProperty(ref _isMoving, value,
                () => IsMoving);
        }

        public ContextMenu ContextMenu
        {
            get => _contextMenu;
            protected set => CompareSetRaiseProperty(ref _contextMenu, value,
                () => ContextMenu);
        }
        public IFenterixUICommand GoToNextItem { get; }
        public IFenterixUICommand GoToPreviousItem { get; }

        public virtual void DefineContextMenu(ContextMenu contextMenu, bool overwrite)
        {
            // An existing menu is kept unless overwrite is true. Passing null with overwrite true
            // clears the menu, since the protected setter accepts it.
            if (!(ContextMenu is null) && !overwrite)
            {
                return;
            }

            ContextMenu = contextMenu;
        }

        public virtual void GenerateContextMenu(object source, bool recreate)
        {
        }

        #endregion

        #region Overrides of RenderingItemViewModel

        /// <inheritdoc/>
        IReadOnlyList<IRenderingItemViewModel> IRenderingViewModel.ViewsetItems => ViewsetItems;

        #endregion
    }
}
