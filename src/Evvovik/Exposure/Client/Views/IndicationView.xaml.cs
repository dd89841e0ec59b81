/*
 * Binds an indication view model. It runs the view model's acquisition readiness command on an
 * item double-click, swallows item mouse-downs while Ctrl is held, and lets a host show or hide
 * the next button.
 */
using System.Windows;
using System.Windows.Input;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    /// <summary>
    /// Interaction logic for IndicationView.xaml
    /// </summary>
    // No IDisposalable must be implemented to prevent changes in the datacontext (viewmodel)
    public partial class IndicationView : IInteropView
    {
        /// <summary>
        /// Returns null when the data context is not an IndicationViewModel.
        /// </summary>
        public IndicationViewModel ViewModel
        {
            get => DataContext as IndicationViewModel;
            set => DataContext = value;
        }

        public IndicationView(IndicationViewModel indicationViewModel)
        {
            // The view model is set before InitializeComponent, so the XAML bindings find it as
            // soon as they are created.
            ViewModel = indicationViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// The command runs with a null parameter, so the clicked item itself is not passed.
        /// </summary>
        private void HandleItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((ICommand) ViewModel.AcquisitionReadinessCommand).Execute(null);
        }

        private void HandleItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled when either Ctrl key is down stops the press from going on
            // to the item's own mouse-down handling.
            e.Handled = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        public void ViewInteropElements()
        {
            _nextButton.Visibility = Visibility.Visible;
        }

        public void HideInteropElements()
        {
            // Hidden rather than Collapsed keeps the button's layout space, so the surrounding
            // elements do not move.
            _nextButton.Visibility = Visibility.Hidden;
        }
    }
}
