/*
 * Lets the patient list fill its context menu asynchronously, forward visibility changes to the
 * view model and pass column-header clicks on by column Id. Each handler is async void, and
 * cancellation is swallowed.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// Interaction logic for PatientList.xaml
    /// </summary>
    public partial class PatientList : UserControl
    {
        #region Methods

        /// <summary>
        /// Asks the context-menu callback for items for the current patient. A cancelled request
        /// leaves the existing menu untouched, and the token source is disposed whatever the
        /// outcome.
        /// </summary>
        private async void LoadContextMenuItemsAsync(CancellationTokenSource cts)
        {
            try
            {
                try
                {
                    var items = await this.acquireContextMenuCallbackAsync(this.patient, cts.Token);

                    // WPF throws if ItemsSource is set while Items still holds directly added
                    // entries, so the menu is emptied first.
                    this.menu.Items.Clear();
                    items.UpdateVisualChildren();
                    this.menu.ItemsSource = items;
                }
                catch (OperationCanceledException)
                {
                    // ignore
                }
            }
            finally
            {
                // Disposal runs under locker, so it is serialized with any other code that takes
                // the same lock.
                lock (this.locker)
                {
                    cts.Dispose();
                    cts = null;
                }
            }
        }

        private async void OnIsVisibleChangedAsync(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Until a view model is attached, visibility changes are ignored.
            if (this.ViewModel == null)
            {
                return;
            }

            if ((bool)eventArgs.NewValue)
            {
                try
                {
                    await this.ViewModel.OnShowAsync().ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // ignore
                }
            }
            else
            {
                this.ViewModel.OnHide();
            }
        }

        private async void HandleColumnClickedAsync(object sender, RoutedEventArgs routedEventArgs)
        {
            // The header past the last column has no Column, and a header with no Id is ignored.
            var item = ((GridViewColumnHeader)sender).Column;

            if (item != null)
            {
                var id = (string)VelnoLin.Presentation.Controls.Behaviours.ListViewGridColumnManagerBehaviour.GetId(item);

                if (id != null)
                {
                    await this.HandleColumnClickedAsync(id).ConfigureAwait(false);
                }
            }
        }

        #endregion
    }
}
