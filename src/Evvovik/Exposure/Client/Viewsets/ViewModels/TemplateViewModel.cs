using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using VelnoLin.Tools.Extensions;
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    /// <summary>
    /// View model class to be used for the representation of templates.
    /// </summary>
    internal sealed class TemplateViewModel : InstanceViewModel, ITemplateViewModel
    {
        #region Members

        private string _name;
        private string _description;
        private bool _showQuadrants;
        private bool _showGrid;
        private bool _enableCrosshairs;
        private bool _snapping;
        private Point _crosshairsIntersection;

        private int _orderPositionCounter;
        private Point _startPosition;
        private IRenderingItemViewModel _movingViewsetItem;
        private ITemplateItemViewModel _lastSelectedBeforeReorder;

        #endregion

        #region Properties

        public new ObservableCollection<ITemplateItemViewModel> ViewsetItems { get; } = new ObservableCollection<ITemplateItemViewModel>();

        #endregion

        #region CtorDtor

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateViewModel" /> class.
        /// </summary>
        /// <param name="associatedMediaDescriptorName">Name of the associated media descriptor.</param>
        /// <param name="totalSize">Total size of the view.</param>
        /// <param name="viewsetItems">List of teeth (and the corresponding items) to be shown in the view.</param>
        /// <param name="icon">Icon image.</param>
        /// <param name="name">Name.</param>
        /// <param name="description">Description.</param>
        /// <param name="isSystemTemplate">System template, or client template?</param>
        public TemplateViewModel([NotNull] string associatedMediaDescriptorName, Size totalSize, IReadOnlyCollection<ITemplateItemViewModel> viewsetItems, ImageSource icon, string name, string description, bool isSystemTemplate)
            : base(associatedMediaDescriptorName, totalSize, viewsetItems, icon)
        {
            // Add items to own collection.
            if (viewsetItems != null)
            {
                ViewsetItems.AddRange(viewsetItems);
            }

            _name = name;
            _description = description;
            IsSystemTemplate = isSystemTemplate;
            Submode = Submode.Normal;
            _orderPositionCounter = 0;

            // Set event handlers.
            ViewsetItems.CollectionChanged += HandleItemsCollectionChanged;
            PropertyChanged += HandlePropertyChanged;
        }

        #endregion

        #region Methods

        private static Point CalculateSnapPosition(IRenderingItemViewModel viewsetItem)
        {
            // Adding half of Precision before flooring moves the point at which an item jumps to
            // the next cell. If Precision were 1 and the cell width 10, X 14.9 gives floor(1.99) =
            // 1, so 10, and X 15 gives floor(2.0) = 2, so 20. The final rounding removes
            // floating-point noise from the product.
            var roundedX = Math.Round(
                Math.Floor(viewsetItem.Frame.X / ViewsetDefinitions.GridCellWidth + ViewsetDefinitions.Precision / 2) * ViewsetDefinitions.GridCellWidth,
                ViewsetDefinitions.NumberOfDigits,
                MidpointRounding.AwayFromZero);
            var roundedY = Math.Round(
                Math.Floor(viewsetItem.Frame.Y / ViewsetDefinitions.GridCellHeight + ViewsetDefinitions.Precision / 2) * ViewsetDefinitions.GridCellHeight,
                ViewsetDefinitions.NumberOfDigits,
                MidpointRounding.AwayFromZero);

            return new Point(roundedX, roundedY);
        }

        /// <summary>
        /// Handles the CollectionChanged event for a property.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void HandleItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsModified = true;

            // Items mirrors ViewsetItems. Only Add, Remove and Reset are mirrored, so ViewsetItems
            // must not be changed by replacing or moving entries. IsModified is already set before
            // those throw.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.Cast<IInstanceItemViewModel>())
                    {
                        Items.Add(item);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.Cast<IInstanceItemViewModel>())
                    {
                        Items.Remove(item);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    Items.Clear();
                    return;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by the literal property name, so renaming Submode silently stops this sync.
            if (!string.Equals("Submode", e.PropertyName))
            {
                return;
            }

            // Synchronize mode changes with items.
            ViewsetItems.ForEach(item => item.IsOdontogramEnabled = Submode == Submode.Normal);
        }

        /// <summary>
        /// Updates the position of the selected template item.
        /// </summary>
        private void UpdateSelectedTemplateItemPosition(Vector delta)
        {
            var prevLocation = SelectedViewsetItem?.Frame.Location;
            if (prevLocation == null)
            {
                return;
            }
            
            // Determine the new XY coordinates for current selected Viewset item.
            var newX = Math.Round(prevLocation.Value.X + delta.X, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero);
            var newY = Math.Round(prevLocation.Value.Y + delta.Y, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero);
            
            //bounds check
            double maxWidth = TotalSize.Width;
            double maxHeight = TotalSize.Height;
            // Clamps the item inside TotalSize. The left and top edges are checked first, so the
            // far edge is only applied to a non-negative position.
            if (newX < 0)
            {
                newX = 0;
            }
            else if (SelectedViewsetItem.Frame.Width + newX > maxWidth)
            {
                newX = maxWidth - SelectedViewsetItem.Frame.Width;
            }
            if (newY < 0)
            {
                newY = 0;
            }
            else if (SelectedViewsetItem.Frame.Height + newY > maxHeight)
            {
                newY = maxHeight - SelectedViewsetItem.Frame.Height;
            }

            var newLocation = new Point(Math.Round(newX, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero), Math.Round(newY, ViewsetDefinitions.NumberOfDigits, MidpointRounding.AwayFromZero));
            SelectedViewsetItem.Frame = new Rect(newLocation, SelectedViewsetItem.Frame.Size);
        }

        /// <summary>
        /// Snaps the template item to the underlying grid.
        /// </summary>
        /// <param name="viewsetItem">Template item to snap.</param>
        /// <remarks>
        /// This method is also executed when opening a Drawings (Progress Note) document. So it doesn't make sense to set IsModified in this method.
        /// </remarks>
        private void SnapTemplateItem(ITemplateItemViewModel viewsetItem)
        {
            // Bail out quickly if we should not or are not able to work properly...
            if (!Snapping || viewsetItem == null || Submode != Submode.Normal)
            {
                return;
            }

            // Calculate new position that snaps to the grid.
            viewsetItem.Frame = new Rect(CalculateSnapPosition(viewsetItem), viewsetItem.Frame.Size);
        }

        private void PerformSelectionChanged()
        {
            // Bail out quickly if we should not or are not able to work properly...
            if (SelectedViewsetItem == null || !SelectedViewsetItem.IsSelectable || Submode.Order != Submode)
            {
                return;
            }

            // The item cannot be picked again in this pass, so it keeps its new position until
            // Normal mode makes all items selectable again.
            SelectedViewsetItem.IsSelectable = false;
            // Each click gives the clicked item the next order position and hands its old position
            // to the item that held it, so positions stay a swap of the same set. The lookup needs
            // some item at every position from 1 to Count; First throws if none matches.
            if (ViewsetItems.Count > _orderPositionCounter)
            {
                _orderPositionCounter++;
                var element = SelectedViewsetItem;
                var previousOrderPosition = element.OrderPosition;
                var exchangeElement = ViewsetItems.First(
                    element2 => element2.OrderPosition == _orderPositionCounter);
                element.OrderPosition = _orderPositionCounter;
                exchangeElement.OrderPosition = previousOrderPosition;
            }
            
            // The last item needs no click, because only one position is left for it. With 4 items
            // the third click makes the counter 3 and returns to Normal mode.
            if (ViewsetItems.Count - 1 <= _orderPositionCounter)
            {
                Submode = Submode.Normal;
            }
        }
        protected override void ReactOnSubmodeChanged()
        {
            base.ReactOnSubmodeChanged();

            if (Submode == Submode.Normal)
            {
                // Enable selection for view set items.
                foreach (var viewsetItem in ViewsetItems.Cast<IRenderingItemViewModel>())
                    viewsetItem.IsSelectable = true;

                // The item picked last in Order mode stays selected. The earlier selection comes
                // back only if nothing is selected.
                if (SelectedViewsetItem == null)
                    SelectedViewsetItem = _lastSelectedBeforeReorder;
                _lastSelectedBeforeReorder = null;
            }

            if (Submode != Submode.Order)
            {
                return;
            }

            // Disable selection for view set items.
            _lastSelectedBeforeReorder = SelectedViewsetItem;
            SelectedViewsetItem = null;
            // Ordering always starts again at position 1, whatever earlier order passes assigned.
            _orderPositionCounter = 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Get / set the name of the associated media descriptor.
        /// </summary>
        public new string AssociatedMediaDescriptorName
        {
            get => base.AssociatedMediaDescriptorName;
            set => base.AssociatedMediaDescriptorName = value;
        }

        /// <summary>
        /// Gets/sets the creation time stamp for this object.
        /// </summary>
        public new DateTime CreationTimeStamp
        {
            get => base.CreationTimeStamp;
            set => base.CreationTimeStamp = value;
        }

        /// <summary>
        /// Gets/sets the last usage time stamp for this object.
        /// </summary>
        public new DateTime LastUsageTimeStamp
        {
            get => base.LastUsageTimeStamp;
            set => base.LastUsageTimeStamp = value;
        }

        /// <summary>
        /// Name (title) of the instance.
        /// </summary>
        public string Name
        {
            get => _name;
            set => CompareSetRaiseProperty(ref _name, value, null, null, () => Name,
                () => IsModified = true);
        }

        /// <summary>
        /// Description of the instance.
        /// </summary>
        public string Description
        {
            get => _description;
            set => CompareSetRaiseProperty(ref _description, value, null, null, () => Description,
                () => IsModified = true);
        }

        /// <summary>
        /// Is that a system template, or a user (client) template?
        /// </summary>
        public bool IsSystemTemplate { get; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public new ImageSource Icon
        {
            get => base.Icon;
            set => base.Icon = value;
        }

        /// <summary>
        /// Gets or sets the selected template item.
        /// </summary>
        public new ITemplateItemViewModel SelectedViewsetItem
        {
            get => (ITemplateItemViewModel)base.SelectedViewsetItem;
            set
            {
                var current = base.SelectedViewsetItem;
                base.SelectedViewsetItem = value;

                // Perform selection changed actions, if item was really updated.
                if (!ReferenceEquals(current, base.SelectedViewsetItem))
                {
                    PerformSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value controlling whether to show quadrants (sub areas) in viewset.
        /// </summary>
        public bool ShowQuadrants
        {
            get => _showQuadrants;
            set => CompareSetRaiseProperty(ref _showQuadrants, value, () => ShowQuadrants);
        }

        /// <summary>
        /// Gets or sets a value controlling whether to show grid in viewset.
        /// </summary>
        public bool ShowGrid
        {
            // These are view-only toggles. Unlike Name and Description, they do not set
            // IsModified.
            get => _showGrid;
            set => CompareSetRaiseProperty(ref _showGrid, value, () => ShowGrid);
        }

        /// <summary>
        /// Gets or sets a value controlling whether to enable crosshairs in viewset.
        /// </summary>
        public bool EnableCrosshairs
        {
            get => _enableCrosshairs;
            set => CompareSetRaiseProperty(ref _enableCrosshairs, value, () => EnableCrosshairs);
        }

        /// <summary>
        /// Gets or sets a value controlling whether to snap items to grid in viewset.
        /// </summary>
        public bool Snapping
        {
            get => _snapping;
            set => CompareSetRaiseProperty(ref _snapping, value, () => Snapping);
        }

        /// <summary>
        /// Gets the crosshairs intersection.
        /// </summary>
        /// <value>The crosshairs intersection.</value>
        public Point CrosshairsIntersection
        {
            get => _crosshairsIntersection;
            private set => CompareSetRaiseProperty(ref _crosshairsIntersection, value, () => CrosshairsIntersection);
        }

        #endregion


        /// <summary>
        /// Starts to move a view set item.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The view set item.</param>
        public override void StartMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
        {
            var eventArgs = data as MouseEventArgs;

            if (IsMovementOngoing ||
                Submode != Submode.Normal ||
                eventArgs == null ||
                MouseButtonState.Pressed != eventArgs.LeftButton ||
                listBoxItem == null ||
                !listBoxItem.IsMouseOver)
            {
                return;
            }

            IsMovementOngoing = true;

            _movingViewsetItem = viewsetItem;
            if (ViewsetItems.Any())
            {
                var maxZIndex = ViewsetItems.Max(item => item.ZIndex);
                // Brings the dragged item to the front. At int.MaxValue it shares the top value
                // instead of overflowing to a negative one.
                _movingViewsetItem.ZIndex = int.MaxValue == maxZIndex ? maxZIndex : maxZIndex + 1;
            }
            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;
            _startPosition = Mouse.GetPosition(listBoxItem);
            // Capturing keeps move and release events coming when the cursor leaves the item
            // during a fast drag.
            listBoxItem.CaptureMouse();
        }

        /// <summary>
        /// Moves the selected view set item.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The view set item.</param>
        public override void Move(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
        {
            // Bail out quickly if we should not or are not able to work properly...
            var eventArgs = data as MouseEventArgs;

            if (!IsMovementOngoing ||
                eventArgs == null ||
                _movingViewsetItem == null ||
                !ReferenceEquals(viewsetItem, _movingViewsetItem) ||
                MouseButtonState.Pressed != eventArgs.LeftButton)
            {
                return;
            }

            // Only the selected item is dragged. A capture on an item that is not selected moves
            // nothing.
            if (!ReferenceEquals(SelectedViewsetItem, _movingViewsetItem) || _movingViewsetItem == null)
            {
                return;
            }

            // Walk up to the owning ListBox and take its mouse capture away, so that mouse moves
            // are routed to the dragged item and not to the list.
            var candidate = listBoxItem as DependencyObject;
            while (candidate != null && !(candidate is ListBox))
            {
                candidate = VisualTreeHelper.GetParent(candidate);
            }
            var listBox = candidate as ListBox;
            if (listBox != null && listBox.IsMouseCaptured)
            {
                listBox.ReleaseMouseCapture();
            }
            if (!listBoxItem.IsMouseCaptured)
            {
                listBoxItem.CaptureMouse();
            }

            IsMoving = true;

            // Update position.
            UpdateSelectedTemplateItemPosition(eventArgs.GetPosition(listBoxItem) - _startPosition);
            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;
        }

        /// <summary>
        /// Stops to move the selected view set item.
        /// </summary>
        /// <param name="listBoxItem">The list box item.</param>
        /// <param name="viewsetItem">The view set item.</param>
        public override void StopMove(ListBoxItem listBoxItem, IRenderingItemViewModel viewsetItem, object data)
        {
            // Bail out quickly if we should not or are not able to work properly...
            if (!IsMovementOngoing ||
                _movingViewsetItem == null ||
                !ReferenceEquals(viewsetItem, _movingViewsetItem))
            {
                return;
            }

            // No button check here, so any stop call for the moving item ends the drag and
            // releases the capture.
            listBoxItem.ReleaseMouseCapture();
            // Worked out before the snap. With snapping on, this is the same point the snap then
            // assigns, so the crosshairs and the item agree.
            CrosshairsIntersection = Snapping ? CalculateSnapPosition(_movingViewsetItem) : _movingViewsetItem.Frame.Location;
            SnapTemplateItem((ITemplateItemViewModel)_movingViewsetItem);
            RearrangeZIndices();
            _movingViewsetItem = null;
            IsMoving = false;
            IsMovementOngoing = false;
        }

        IReadOnlyList<IInstanceItemViewModel> IInstanceViewModel.ViewsetItems => ViewsetItems;

        IInstanceItemViewModel IInstanceViewModel.SelectedViewsetItem
        {
            get => SelectedViewsetItem;
            // A direct cast, so a non-template item throws InvalidCastException, while null passes
            // through.
            set => SelectedViewsetItem = (ITemplateItemViewModel)value;
        }

        IReadOnlyList<IRenderingItemViewModel> IRenderingViewModel.ViewsetItems => ViewsetItems;
    }
}
