/*
 * View shown after a failed page load. Its back command calls whatever OnGoBack callback the host
 * assigns. CanGoBack is a dependency property, false by default, which the host sets true when it
 * supplies that callback.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule.WebView
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : UserControl
    {
        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register(nameof(CanGoBack), typeof(bool), typeof(ErrorView), new PropertyMetadata(false));

        public ErrorView()
        {
            // OnGoBack is read when the command executes, so a callback assigned later is still
            // used. A null callback does nothing.
            BackCommand = new Command(() => OnGoBack?.Invoke());

            InitializeComponent();
        }

        public ICommand BackCommand { get; private set; }

        public Action OnGoBack { get; set; }

        public bool CanGoBack
        {
            get { return (bool)GetValue(CanGoBackProperty); }
            set { SetValue(CanGoBackProperty, value); }
        }

        /// <summary>
        /// A minimal command that can always execute. CanExecuteChanged is never raised, so the
        /// command's enabled state never changes.
        /// </summary>
        private class Command : ICommand
        {
            private readonly Action _action;

            public Command(Action action)
            {
                _action = action;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _action();
            }

            public event EventHandler CanExecuteChanged;
        }
    }
}
