/*
 * Handles user interaction with the patient list and forwards it to the view model and the
 * control's dependency properties. Selection, double-click, header clicks, arrow and page keys and
 * right-clicks are handled here, and several handlers defer their work to the dispatcher at
 * ApplicationIdle priority. The item mouse-down handler records the previous and current pressed
 * items, and the double-click handler compares them so that a patient is confirmed only when both
 * presses hit the same item. The virtualizing panel and adorner are captured when they initialize,
 * and the panel's viewport size and offset are copied into the view model's PageSize and
 * VerticalOffset unless _isInitializing is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.View;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Fundamentals.UI.Controls.Behaviors;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// Interaction logic for PatientList.xaml
    /// </summary>
    public partial class PatientList
    {
        public IPatientModel SelectedPatient
        {
            get => (IPatientModel)GetValue(SelectedPatientProperty);
            set => SetValue(SelectedPatientProperty, value);
        }

        public ICommand PatientConfirmedCommand
        {
            get => (ICommand)GetValue(PatientConfirmedCommandProperty);
            set => SetValue(PatientConfirmedCommandProperty, value);
        }

        /// <summary>
        /// The getter returns the _viewModel field, while the setter writes ViewModelProperty
        /// through SetValue.
        /// </summary>
        public PatientListViewModel ViewModel
        {
            get => _viewModel;
            set => SetValue(ViewModelProperty, value);
        }

        public string SearchGhostText
        {
            get => (string)GetValue(SearchGhostTextProperty);
            set => SetValue(SearchGhostTextProperty, value);
        }

        /// <summary>
        /// Ends with a null menu when the view model has no acquisition callback, the context menu
        /// resource is missing or the item has no bound patient. The shared menu resource is
        /// reused, and the Opened/Closed handlers each call adds are detached when the menu closes.
        /// </summary>
        private void ApplyContextMenu(ListViewItem item, out ContextMenu contextMenu)
        {
            // first, get the callback which acquires the context menu for the patient
            AcquireContextMenuCallbackAsyncDelegate acquireContextMenuCallbackAsync = ViewModel?.AcquireContextMenuCallbackAsync;

            if (acquireContextMenuCallbackAsync == null)
            {
                contextMenu = null;
                return;
            }

            // second, get the context menu resource
            ContextMenu menu = Resources.Contains(LIST_VIEW_ITEM_CONTEXT_MENU_RESOURCE_KEY)
                ? (ContextMenu)Resources[LIST_VIEW_ITEM_CONTEXT_MENU_RESOURCE_KEY]
                : null;

            // third, get the bound patient
            IPatientModel patient = ((item?.DataContext as VirtualPatientListViewItem)?.Value);

            // Shared by the Opened and Closed handlers, so attaching the patient to the menu and
            // cancelling the acquisition run one at a time.
            var locker = new object();

            if (menu == null)
            {
                contextMenu = null;
                return;
            }

            if (patient == null)
            {
                contextMenu = null;
                return;
            }

            // Its token goes to the acquisition callback, and it is cancelled when the menu
            // closes, so work for a closed menu can stop.
            var cts = new CancellationTokenSource();

            // fourth, asynchronously acquire the context menu for the patient
            AcquireContextMenu();

            RoutedEventHandler onClosed = null;
            RoutedEventHandler onOpened = null;
            // Both handlers are declared as null first so that each lambda can refer to both
            // variables and detach them, leaving no handlers on the shared menu after it closes.
            onClosed = (t, args) =>
            {
                menu.Closed -= onClosed;
                menu.Opened -= onOpened;
                try
                {
                    // Any exception from Cancel is swallowed so that closing the menu never fails.
                    lock (locker)
                        cts.Cancel();
                }
                catch
                {
                    // fail silently
                }
            };
            // The menu resource is shared by every item, so this item's patient becomes its
            // DataContext only when the menu opens.
            onOpened = (t, args) =>
            {
                lock (locker)
                    menu.DataContext = patient;
            };
            menu.Closed += onClosed;
            menu.Opened += onOpened;

            item.ContextMenu = menu;

            // fifth, set the output value
            contextMenu = menu;

            void AcquireContextMenu()
            {
                acquireContextMenuCallbackAsync(menu, cts.Token);
            }
        }

        /// <summary>
        /// The whole body runs at most once outside design mode, because it detaches itself and the
        /// Loaded handler. In design mode it returns early and stays attached.
        /// </summary>
        private async void OnIsVisibleChangedAsync(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                PreviewMouseDown += OnPreviewMouseDown;
                PreviewMouseUp += OnPreviewMouseUp;

                lvwListView.PreviewMouseWheel += OnMouseWheel;

                Loaded -= OnLoadedAsync;
                IsVisibleChanged -= OnIsVisibleChangedAsync;
            }, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Only columns whose Header is a VirtualPatientProperty trigger sorting; other headers are
        /// ignored, and the out value from SortData is discarded.
        /// </summary>
        private async void OnHeaderColumnClickedAsync(object sender, RoutedEventArgs eventArgs)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                var column = (GridViewColumn)sender;
                if (!(column.Header is VirtualPatientProperty virtualProperty))
                    return;

                ViewModel?.SortData(virtualProperty.Property, out _);
            }, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Up, Down, PageDown (Next) and PageUp (Prior) restart the stopwatch. Because the restart
        /// is queued at ApplicationIdle, it runs after pending dispatcher work.
        /// </summary>
        private async void OnListViewPreviewKeyDownAsync(object sender, KeyEventArgs eventArgs)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                if (eventArgs.Key == Key.Up
                   || eventArgs.Key == Key.Down)
                    _keyRepetitionRetardationWatch.Restart();

                else if (eventArgs.Key == Key.Next
                        || eventArgs.Key == Key.Prior)
                    _keyRepetitionRetardationWatch.Restart();
            }, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Releasing any of the same four keys resets the stopwatch, which stops it and sets its
        /// elapsed time to zero.
        /// </summary>
        private void OnListViewPreviewKeyUpAsync(object sender, KeyEventArgs eventArgs)
        {
            if (eventArgs.Key != Key.Up
               && eventArgs.Key != Key.Down
               && eventArgs.Key != Key.Next
               && eventArgs.Key != Key.Prior)
                return;

            _keyRepetitionRetardationWatch.Reset();
        }

        private void OnListViewItemPreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // The current item moves into _lastItemMouseDown before the new one is stored. This
            // happens even when sender is not a ListViewItem, in which case the current item
            // becomes null.
            _lastItemMouseDown = _currentItemMouseDown;
            _currentItemMouseDown = sender as ListViewItem;

            var item = sender as ListViewItem;

            // Skip if item is null
            if (item == null)
                return;

            // Skip if control key is not down
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) == false)
                return;

            // Keep a selected item from being deselected
            eventArgs.Handled = item.IsSelected;
        }

        private void OnListViewItemPreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            var item = sender as ListViewItem;

            // Only a right-button release on a list item builds the context menu.
            if (item == null || eventArgs.ChangedButton != MouseButton.Right)
                return;

            ApplyContextMenu(item, out ContextMenu _);
        }

        private void OnListViewItemDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            ICommand command;

            VirtualPatientListViewItem item;
            IPatientModel patient;
            ListViewItem listViewItem;

            // ignore double clicks of the right mouse button
            if (eventArgs != null
               && eventArgs.RoutedEvent == Control.MouseDoubleClickEvent
               && eventArgs.ChangedButton == MouseButton.Right)
                return;

            listViewItem = sender as ListViewItem;

            if (listViewItem == null)
                return;

            // During a double-click, the second press moves the first press's item into
            // _lastItemMouseDown. The confirmation therefore goes ahead only when both presses
            // landed on this same item.
            if (_lastItemMouseDown == null || _lastItemMouseDown != listViewItem)
                return;

            if ((item = listViewItem.DataContext as VirtualPatientListViewItem) == null)
                return;

            patient = item.Value;

            if (patient == null)
                return;

            // The view model is notified before the command is checked, so it is told even when
            // PatientConfirmedCommand is null or cannot execute.
            ViewModel?.OnPatientConfirmed(patient);
            command = PatientConfirmedCommand;

            if (command == null)
                return;

            if (command.CanExecute(patient) == false)
                return;

            command.Execute(patient);
        }

        private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            var item = eventArgs.AddedItems.OfType<VirtualPatientListViewItem>().FirstOrDefault();
            // Clearing the index keeps the ListView itself from holding a selection, which is
            // carried by SelectedPatient instead. The reset raises this event again with no added
            // items, and that second pass returns at the null check below.
            lvwListView.SelectedIndex = -1;

            // The ListView selection is cleared even while initializing, but SelectedPatient is
            // not updated then.
            if (_isInitializing)
                return;

            if (item == null)
                return;

            SelectedPatient = item.Value;
        }

        private void OnObservableVirtualizingStackPanelInitialized(object sender, EventArgs eventArgs)
        {
            // The viewport handlers below read _panel, so they depend on this handler having run
            // first.
            _panel = (ObservableVirtualizingStackPanel)sender;
            _panel.ViewportOffsetChanged += OnObservableVirtualizingStackPanelViewportOffsetChanged;
            _panel.ViewportSizeChanged += OnObservableVirtualizingStackPanelViewportSizeChanged;
        }

        private void OnObservableVirtualizingStackPanelViewportSizeChanged(object sender, EventArgs eventArgs)
        {
            // validate the state of the component
            if (_isInitializing)
                return;

            if (_viewModel == null)
                return;

            // Equal values return early, so the view model is written only when the height
            // actually changes.
            if (_viewModel.PageSize == _panel.ViewportHeight)
                return;

            // update the viewmodel
            _viewModel.PageSize = _panel.ViewportHeight;
        }

        private void OnObservableVirtualizingStackPanelViewportOffsetChanged(object sender, EventArgs eventArgs)
        {
            // validate the state of the component
            if (_isInitializing)
                return;

            if (_viewModel == null)
                return;

            // Same guard as for the size: VerticalOffset is assigned only when the panel's offset
            // differs.
            if (_viewModel.VerticalOffset == _panel.VerticalOffset)
                return;

            // update the viewmodel
            _viewModel.VerticalOffset = _panel.VerticalOffset;
        }

        private void OnAdornerInitialized(object sender, RoutedEventArgs eventArgs)
        {
            _adorner = (PatientListAdorner)sender;
        }

        private void OnScrollBarPreviewMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // validate the viewmodel
            var viewModel = ViewModel;
            if (viewModel == null)
                return;

            // ensure that the slider's data is synchronized with the viewmodel
            viewModel.EnsureSliderDataAsync();
        }
    }
}
