/*
 * Keeps a nullable Guid as the list's selection instead of the selected item, holding it both in a
 * private field and in a dependency property that binds two-way by default. Changes to the
 * dependency property flow through OnPropertyChanged into ApplySelectedGuid. That method updates
 * the field, raises SelectedGuidChanged and, depending on the binding mode, writes the value back.
 * Each generated container is a GuidBasedSelectionListViewItem that reads InternalSelectedGuid,
 * listens to SelectedGuidChanged and records itself in the shared InternallySelectedItems list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;

using VelnoLin.Presentation.Controls.ListControls.Automation;

namespace VelnoLin.Presentation.Controls.ListControls
{
    /// <summary>
    /// A ListView specialized to maintain a SelectedGuid property.
    /// </summary>
    public class GuidBasedSelectionListView : ListView
    {
        /// <summary>
        /// The last applied value; ApplySelectedGuid compares against it so that a repeated value
        /// ends the write-back loop.
        /// </summary>
        private Guid? _selectedGuid;
        /// <summary>
        /// Filled and emptied by the item containers while they hold a lock on this list object.
        /// </summary>
        private readonly List<GuidBasedSelectionListViewItem> _selectedItems;

        public static readonly DependencyProperty SelectedGuidProperty = DependencyProperty.Register(
            "SelectedGuid",
            typeof(Guid?),
            typeof(GuidBasedSelectionListView),
            new FrameworkPropertyMetadata(
                defaultValue: default(Guid?),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private EventHandler _selectedGuidChanged;

        public event EventHandler SelectedGuidChanged
        {
            // Adds the handler without a lock. If another thread replaced the delegate between the
            // read and the exchange, CompareExchange returns that newer delegate and the combine
            // is retried on it.
            add
            {
                var oldHandler = _selectedGuidChanged;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);

                    var interlockedResult = Interlocked.CompareExchange(ref _selectedGuidChanged, newHandler, oldHandler);
                    if (interlockedResult == oldHandler)
                    {
                        break;
                    }

                    oldHandler = interlockedResult;
                } while (true);
            }
            remove
            {
                var oldHandler = _selectedGuidChanged;
                EventHandler newHandler;
                do
                {
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);

                    var interlockedResult = Interlocked.CompareExchange(ref _selectedGuidChanged, newHandler, oldHandler);
                    if (interlockedResult == oldHandler)
                    {
                        break;
                    }

                    oldHandler = interlockedResult;
                } while (true);
            }
        }

        internal List<GuidBasedSelectionListViewItem> InternallySelectedItems => _selectedItems;

        internal Guid? InternalSelectedGuid
        {
            get => _selectedGuid;
            set => ApplySelectedGuid(value);
        }

        #region Implementation

        public GuidBasedSelectionListView()
        {
            _selectedItems = new List<GuidBasedSelectionListViewItem>();
        }

        /// <summary>
        /// Passing this lets every container read the current selection and subscribe to its
        /// changes.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GuidBasedSelectionListViewItem(this);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnPropertyChanged(eventArgs);

            if (eventArgs.Property.Name == "SelectedGuid")
            {
                InternalSelectedGuid = (Guid?)eventArgs.NewValue;
            }
        }

        private void ApplySelectedGuid(Guid? guid)
        {
            if (_selectedGuid != guid)
            {
                _selectedGuid = guid;

                _selectedGuidChanged?.Invoke(this, EventArgs.Empty);

                // With no binding, the null chain falls back to default(BindingMode), which is
                // TwoWay, so the value is written to the property. Default is resolved from the
                // metadata, which here binds two-way.
                var bindingMode = GetBindingExpression(SelectedGuidProperty)?.ParentBinding?.Mode ?? default;
                if (bindingMode == BindingMode.Default)
                {
                    bindingMode = ((FrameworkPropertyMetadata)SelectedGuidProperty.GetMetadata(typeof(GuidBasedSelectionListView))).BindsTwoWayByDefault
                        ? BindingMode.TwoWay
                        : BindingMode.OneWay;
                }

                switch (bindingMode)
                {
                    case BindingMode.TwoWay:
                    case BindingMode.OneTime:
                    case BindingMode.OneWayToSource:
                        // Setting the property re-enters OnPropertyChanged and this method, which
                        // then stops because _selectedGuid already equals guid.
                        SelectedGuid = guid;
                        break;
                    // Skipped because setting a local value would replace a one-way binding.
                    case BindingMode.OneWay:
                        break;
                    default:
                        throw new NotSupportedException("Unsupported binding mode");
                }
            }
        }

        public Guid? SelectedGuid
        {
            get => (Guid?)GetValue(SelectedGuidProperty);
            set => SetValue(SelectedGuidProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GuidBasedSelectionListViewAutomationPeer(this);
        }

        #endregion
    }
}
