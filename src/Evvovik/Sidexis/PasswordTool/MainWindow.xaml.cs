using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Evvovik.Galdedor.PasswordTool.ViewModels;
using Evvovik.Sidexis.PasswordTool.ViewModels;


namespace Evvovik.Sidexis.PasswordTool
{
    // ReSharper disable once RedundantExtendsListEntry - Added for adherence to SIDEXIS header template
    public partial class MainWindow : Window
    {
        /// <summary>
        /// This path leaves DataContext null, so bindings resolve to nothing until one is set.
        /// </summary>
        public MainWindow()
            : this(null)
        {
        }

        public MainWindow(MainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();
            DataContext = mainWindowViewModel;
        }


        #region Methods

        public void ForceDisplayWindow()
        {
            // Force a visual display of the window to get attention of the user if a window with the
            // same title already exist. Otherwise just focus the already visible window.
            if (!IsVisible)
            {
                Show();
            }

            if (WindowState == WindowState.Minimized)
            {
                // Activate does not restore a minimized window, so restore it first.
                WindowState = WindowState.Normal;
            }

            Activate();
            // Toggling Topmost on and off lifts the window above others without leaving it pinned
            // on top.
            Topmost = true; // Important
            Topmost = false; // Important
            Focus(); // Important
        }

        #endregion


        #region UI-Events

        private void Root_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // DragMove throws unless the left button is down, hence this check.
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }


        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs args)
        {
            // PasswordBox.Password is not bindable, so the box hands its text to its setting's Password.
            var passwordBox = (PasswordBox) sender;
            ((PasswordSettingsViewModelBase) passwordBox.DataContext).Password = passwordBox.Password;
        }


        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs args)
        {
            // Sponsored C&P from stackoverflow, no need to invent bycicle-tires
            try
            {
                Process.Start(((Hyperlink) sender).NavigateUri.ToString());
                // Handled is set only after the browser starts; any failure, including a sender
                // that is not a Hyperlink, is swallowed below.
                args.Handled = true;
            }
            catch (Exception)
            {
                // navigation failures are ignored
            }
        }

        #endregion
    }
}
