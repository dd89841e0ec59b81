/*
 * Keyboard shortcuts for the patient list. HandleKeyDownAsync maps Ctrl+Enter to attending doctor
 * selection, Shift+Enter to scrolling to the selection, Ctrl+Space to a context menu and Ctrl+1 to
 * Ctrl+9 to clicking a grid column. ShowContextMenu builds the menu asynchronously through
 * AcquireContextMenuCallbackAsync inside InScreenGlobal and attaches it to the selected row. When
 * the menu closes, it is detached and a cancellation source shared with the build step is
 * cancelled.
 */
using VelnoLin.Presentation.Controls.Behaviours;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// Interaction logic for PatientList.xaml
    /// </summary>
    public partial class PatientList : UserControl
    {
        private async Task HandleKeyDownAsync(KeyEventArgs eventArgs)
        {
            var isControlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            var isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Ctrl is tested before Shift, so Ctrl+Shift+Enter opens doctor selection.
            if (eventArgs.Key == Key.Return && isControlDown)
            {
                await OpenAttendingDoctorSelection();
                eventArgs.Handled = true;
            }
            else if (eventArgs.Key == Key.Return && isShiftDown)
            {
                try
                {
                    // A cancelled scroll is ignored, and the key is still marked handled.
                    await ScrollToSelectionAsync(CancellationToken.None);
                }
                catch (OperationCanceledException)
                {
                }
                eventArgs.Handled = true;
            }
            else if (eventArgs.Key == Key.Space && isControlDown)
            {
                this.ShowContextMenu();
                eventArgs.Handled = true;
            }
            else if (eventArgs.Key >= Key.D1 && eventArgs.Key <= Key.D9 && isControlDown)
            {
                // D1 to D9 are consecutive enum values, so Ctrl+3 gives Skip(2), which is the
                // third column. With fewer columns the result is null and nothing is clicked, but
                // the key is still consumed.
                var column = ((GridView)this.lvwListView.View).Columns.Skip(eventArgs.Key - Key.D1).FirstOrDefault();
                if (column != null)
                {
                    var id = ListViewGridColumnManagerBehaviour.GetId(column);
                    // Columns without an id are skipped.
                    if (id != null)
                    {
                        await HandleColumnClickedAsync(id);
                    }
                }
                eventArgs.Handled = true;
            }
        }

        private void ShowContextMenu()
        {
            var selectedItem = this.lvwListView.SelectedItem as VirtualPatientListViewItem;
            // Without a selected row, Ctrl+Space does nothing.
            if (selectedItem == null) return;
            var item = this.lvwListView.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListViewItem;
            // Single needs exactly one item in Items with the selected id.
            var patient = this.Items.Single(q => q.Id == selectedItem.Id);
            var locker = new object();
            ContextMenu menu = default;
            CancellationTokenSource cts = default;
            var acquireContextMenuCallbackAsync = this.AcquireContextMenuCallbackAsync;

            void OnContextMenuOpened(object senderContextMenu, RoutedEventArgs closedEventArgs)
            {
                // When the menu opens, the row named by the menu's DataContext is reselected by
                // its Index.
                var selected = menu.DataContext as VirtualPatientListViewItem;
                if (selected != null) this.lvwListView.SelectedIndex = selected.Index;
            }

            void OnContextMenuClosed(object senderContextMenu, RoutedEventArgs closedEventArgs)
            {
                // Closing removes the menu from the row and unsubscribes both handlers, so each
                // menu is used once.
                item.ContextMenu = null;
                menu.Closed -= OnContextMenuClosed;
                menu.Opened -= OnContextMenuOpened;
                lock (locker)
                {
                    cts?.Cancel();
                }
            }

            _ = InScreenGlobal(async () =>
            {
                var collectionOperation = await acquireContextMenuCallbackAsync(patient);
                // The lock keeps creation of the token source apart from its cancellation in
                // OnContextMenuClosed.
                lock (locker)
                {
                    cts = new CancellationTokenSource();
                }
                menu = await collectionOperation.CreateContextMenuAsync(cts.Token);
                item.ContextMenu = menu;
                menu.Opened += OnContextMenuOpened;
                menu.Closed += OnContextMenuClosed;
            });
        }
    }
}
