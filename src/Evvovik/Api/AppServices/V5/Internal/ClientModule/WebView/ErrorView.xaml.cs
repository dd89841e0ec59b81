/*
 * Code-behind for an error panel. Its back command calls whatever OnGoBack action the host has
 * supplied, and CanGoBack is a bindable flag that defaults to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.WebView
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind to it; the default value is false.
        /// </summary>
        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register("CanGoBack", typeof(bool), typeof(ErrorView), new PropertyMetadata(false));

        public ErrorView()
        {
            // The lambda reads OnGoBack when the command executes, so a host can assign it after
            // construction. While it is null, executing the command does nothing.
            BackCommand = new Command(() => 
            {
                OnGoBack?.Invoke();
            });
            InitializeComponent();
        }

        /// <summary>
        /// A minimal command that can always execute, so nothing here raises CanExecuteChanged.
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
                _action.Invoke();
            }

            public event EventHandler CanExecuteChanged;
        }

        public ICommand BackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by the hosting code and read each time BackCommand executes.
        /// </summary>
        public Action OnGoBack
        {
            get;
            set;
        }

        public bool CanGoBack
        {
            get
            {
                return (bool)GetValue(CanGoBackProperty);
            }
            set
            {
                SetValue(CanGoBackProperty, value);
            }
        }
    }
}
