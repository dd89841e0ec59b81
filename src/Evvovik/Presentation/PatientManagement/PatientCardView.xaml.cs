/*
 * Code-behind for the patient card that routes mouse gestures to the card's view model.
 * Double-clicking an enabled media item shows it, and double-clicking the last session restores it
 * when switching patients is allowed. Hovering the session or the last image shows a hand or a
 * no-entry cursor, depending on what the view model allows. Loading resets the restore-session
 * lock, and visibility changes scroll the card back to the top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Tools;
using Evvovik.Presentation.PatientManagement.Contracts;

// ReSharper disable once CheckNamespace
namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Interaction logic for PatientCardView.xaml
    /// </summary>
    public partial class PatientCardView : UserControl
    {
        public PatientCardView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var model = DataContext as IPatientCardViewModel;
            // Runs on each Loaded event and does nothing when the data context is not a patient
            // card view model.
            model?.ResetRestoreSessionLock();
        }

        private void Accordion_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            // Equivalent to element != null; only left-button double-clicks are acted on.
            if (element == null != true && e.ChangedButton == MouseButton.Left)
            {
                var item = element.DataContext as AccordionItemViewModel;
                var patientCard = DataContext as PatientCardViewModel;

                if (patientCard != null && item != null)
                {
                    // Items with an empty media guid are ignored; the event is marked handled only
                    // when media is actually shown.
                    if (item.IsEnabled && item.Media.Info.Guid != System.Guid.Empty)
                    {
                        e.Handled = true;
                        patientCard.ShowMedia(item.Media);
                    }
                }
            }
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var control = sender as FrameworkElement;
            if (control != null && e.ChangedButton == MouseButton.Left)
            {
                // Uses the sender's data context rather than this control's own.
                var viewModel = control.DataContext as PatientCardViewModel;
                if (viewModel == null)
                    return;

                // Restores only when switching patients is allowed; otherwise the double-click
                // does nothing.
                if (viewModel.CanSwitchPatient())
                {
                    viewModel.RestoreLastSession();
                }
            }
        }

        private void HandleVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PART_ScrollViewer.ScrollToHome();
        }

        private void LastSession_MouseEnter(object sender, MouseEventArgs e)
        {
            var viewModel = DataContext as PatientCardViewModel;

            if (viewModel != null)
            {
                if (viewModel.CanSwitchPatient())
                {
                    SessionItemPresenter.Cursor = Cursors.Hand;
                }
                else
                {
                    SessionItemPresenter.Cursor = Cursors.No;
                }
            }
        }

        private void LastSession_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void LastMedia_MouseEnter(object sender, MouseEventArgs e)
        {
            var viewModel = DataContext as PatientCardViewModel;

            if (viewModel != null)
            {
                if (viewModel.CanRegisterPatient())
                {
                    LastImageContent.Cursor = Cursors.Hand;
                }
                else
                {
                    LastImageContent.Cursor = Cursors.No;
                }

                // ForceCursor makes this cursor override those of child elements until the mouse
                // leaves and it is cleared.
                LastImageContent.ForceCursor = true;
            }
        }

        private void LastMedia_MouseLeave(object sender, MouseEventArgs e)
        {
            LastImageContent.ForceCursor = false;
        }
    }
}
