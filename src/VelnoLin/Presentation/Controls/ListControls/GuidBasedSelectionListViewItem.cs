/*
 * Keeps a list item's IsSelected in step with the owning list's selected Guid by comparing that
 * Guid with the item's own Guid property. Selection flows both ways. An item that becomes selected
 * pushes its Guid to the owner. A change of the owner's Guid reaches every loaded item through
 * SelectedGuidChanged, and each item then re-applies its state. The owner's shared list of
 * selected items is updated in the same step.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls.ListControls
{
    public class GuidBasedSelectionListViewItem : ListViewItem
    {
        private readonly GuidBasedSelectionListView _owner;

        public static readonly DependencyProperty GuidProperty = DependencyProperty.Register(
            "Guid",
            typeof(Guid?),
            typeof(GuidBasedSelectionListViewItem),
            new PropertyMetadata(defaultValue: default(Guid?)));

        #region Implementation

        public GuidBasedSelectionListViewItem(GuidBasedSelectionListView owner)
        {
            _owner = owner;

            // The item subscribes to the owner on load and unsubscribes on unload, so unloaded
            // containers stop receiving SelectedGuidChanged.
            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnPropertyChanged(eventArgs);

            switch (eventArgs.Property.Name)
            {
                case "Guid":
                    ApplySelection();
                    break;
                case "IsSelected":
                    // Example: clicking an item with Guid B while the owner holds A sets the owner
                    // to B, which notifies all loaded items so that the item with A deselects.
                    if ((bool)eventArgs.NewValue)
                    {
                        var selectionGuid = _owner.InternalSelectedGuid;
                        if (selectionGuid != Guid)
                        {
                            _owner.InternalSelectedGuid = Guid;
                        }
                    }
                    ApplySelection();
                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // Catches up on any selection change made while the item was not subscribed.
            ApplySelection();

            _owner.SelectedGuidChanged += new EventHandler(OnSelectedGuidChanged);
        }

        private void OnUnloaded(object sender, RoutedEventArgs eventArgs)
        {
            // A new delegate instance still removes the earlier one because delegate removal
            // matches on target and method.
            _owner.SelectedGuidChanged -= new EventHandler(OnSelectedGuidChanged);
        }

        private void OnSelectedGuidChanged(object sender, EventArgs eventArgs)
        {
            ApplySelection();
        }

        private void ApplySelection()
        {
            bool isSelected;
            var selectionGuid = _owner.InternalSelectedGuid;

            // An item with no Guid is never selected, and a missing owner Guid selects nothing.
            if (selectionGuid.HasValue != Guid.HasValue)
            {
                isSelected = false;
            }
            else if (Guid.HasValue)
            {
                isSelected = selectionGuid.Value == Guid.Value;
            }
            else
            {
                isSelected = false;
            }

            // Checked first because setting IsSelected re-enters OnPropertyChanged.
            if (isSelected != IsSelected)
            {
                IsSelected = isSelected;
            }

            var selectedItems = _owner.InternallySelectedItems;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(selectedItems, ref lockTaken);

                if (isSelected)
                {
                    if (!_owner.InternallySelectedItems.Contains(this))
                    {
                        _owner.InternallySelectedItems.Add(this);
                    }
                }
                else
                {
                    _owner.InternallySelectedItems.Remove(this);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(selectedItems);
                }
            }
        }

        public Guid? Guid
        {
            get => (Guid?)GetValue(GuidProperty);
            set => SetValue(GuidProperty, value);
        }

        #endregion
    }
}
