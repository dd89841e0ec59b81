using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// A command that runs the given delegates; a missing can-execute delegate means it can always
    /// run. After each run <see cref="ExecutedEvent"/> tells the command and its parameter.
    /// </summary>
    public class FenterixCommand : IFenterixCommand
    {
        private readonly Action<object> _executeMethod;
        private readonly Func<object, bool> _canExecuteMethod;

        public FenterixCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        private EventHandler _canExecuteChanged;

        /// <summary>
        /// Raised on <see cref="RaiseCanExecuteChangedEvent"/> and, as WPF's commands are, whenever WPF suggests a
        /// re-query (a patient opened or closed by a click or a key), so bound buttons follow the can-execute delegate.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { _canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        /// <inheritdoc />
        public event EventHandler<FenterixValueEventArgs<IFenterixCommandContext>> ExecutedEvent;

        public string Key { get; set; }

        public Brush ImageBrush { get; set; }

        public Uri ImageUri { get; set; }

        public string Title { get; set; }

        public string Tooltip { get; set; }

        public ContextCategory Category { get; set; }

        public IFenterixCommandShortcut[] Shortcuts { get; set; }

        public ICommandHelp Help { get; set; }

        public string GroupId { get; set; }

        public string OrderHint { get; set; }

        public bool CanExecute(object parameter) => _canExecuteMethod == null || _canExecuteMethod(parameter);

        public void Execute(object parameter)
        {
            _executeMethod(parameter);
            ExecutedEvent?.Invoke(this, new FenterixValueEventArgs<IFenterixCommandContext>(
                new FenterixCommandContext { Command = this, DataContext = parameter }));
        }

        /// <summary>
        /// Raises the event on the application's UI thread, where the bound controls' handlers run: a call from another
        /// thread (a task's continuation) is handed to the UI dispatcher. Without an application it raises it in place.
        /// </summary>
        public void RaiseCanExecuteChangedEvent()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteChangedEvent));
            else
                _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
