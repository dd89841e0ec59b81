using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// Invokes an ICommand when the trigger is invoked.
    /// </summary>
    public class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Identifies the command to execute.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the CommandParameter dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the command to execute.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter passed to the command.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Executes the command on the AssociatedObject.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            // With no command bound, the trigger does nothing.
            Command.InvokeOnInstanceIfNotNull(i =>
                {
                    // Routed commands need a target element for routing, so they take a separate
                    // path from plain ICommand.
                    if (Command is RoutedCommand routedCommand)
                    {
                        // The object is a routed command
                        ExecuteRoutedCommand(routedCommand, CommandParameter ?? parameter);
                    }
                    else
                    {
                        // The object is a "normal" command
                        ExecuteCommand();
                    }
                });
        }

        /// <summary>
        /// Executes a "normal" ICommand
        /// </summary>
        private void ExecuteCommand()
        {
            // CanExecute is checked on each invoke, so a disabled command is skipped silently
            // rather than executed.
            if (Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Executes a RoutedCommand
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        private void ExecuteRoutedCommand(RoutedCommand routedCommand, object parameter)
        {
            routedCommand.InvokeOnInstanceIfNotNull(c =>
            {
                // The cast requires the associated object to be an IInputElement; routing of
                // CanExecute and Execute starts from that element.
                var element = (IInputElement)AssociatedObject;
                if (c.CanExecute(parameter, element))
                    c.Execute(parameter, element);
            });
        }
    }
}
