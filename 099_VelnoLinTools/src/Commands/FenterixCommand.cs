using System;
<<<<<<< HEAD
<<<<<<< HEAD
using System.Windows.Input;
=======
>>>>>>> w4-apiint
=======
>>>>>>> w4-media3
using System.Windows.Media;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
<<<<<<< HEAD
<<<<<<< HEAD
    /// <see cref="IFenterixCommand"/> that runs an action gated by an optional predicate. Without a predicate
    /// the command can always execute. After each execution <see cref="ExecutedEvent"/> is raised with the
    /// command and the parameter as data context.
=======
    /// A command that runs the delegates it was made with; without a can-execute delegate it can always run.
    /// After each run it raises <see cref="ExecutedEvent"/> with itself and the parameter as data context.
>>>>>>> w4-apiint
=======
    /// A command that runs the given delegates; a missing can-execute delegate means it can always
    /// run. After each run <see cref="ExecutedEvent"/> tells the command and its parameter.
>>>>>>> w4-media3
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

<<<<<<< HEAD
<<<<<<< HEAD
        public event EventHandler<FenterixValueEventArgs<IFenterixCommandContext>> ExecutedEvent;

        /// <summary>
        /// Handlers are also hooked to the WPF requery cycle, so bound controls query CanExecute again on
        /// user input as well as on <see cref="RaiseCanExecuteChangedEvent"/>.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        private EventHandler _canExecuteChanged;

=======
=======
>>>>>>> w4-media3
        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public event EventHandler<FenterixValueEventArgs<IFenterixCommandContext>> ExecutedEvent;

<<<<<<< HEAD
>>>>>>> w4-apiint
=======
>>>>>>> w4-media3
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

<<<<<<< HEAD
<<<<<<< HEAD
=======
        /// <inheritdoc />
>>>>>>> w4-apiint
        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

<<<<<<< HEAD
        /// <summary>
        /// Does nothing when the command can't execute now.
        /// </summary>
        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            _executeMethod(parameter);
            ExecutedEvent?.Invoke(this, new FenterixValueEventArgs<IFenterixCommandContext>(new FenterixCommandContext { Command = this, DataContext = parameter }));
        }

        public void RaiseCanExecuteChangedEvent()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
=======
        /// <inheritdoc />
        public void Execute(object parameter)
        {
            _executeMethod(parameter);

            ExecutedEvent?.Invoke(this, new FenterixValueEventArgs<IFenterixCommandContext>(new FenterixCommandContext
            {
                Command = this,
                DataContext = parameter
            }));
        }

        /// <inheritdoc />
        public void RaiseCanExecuteChangedEvent()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
>>>>>>> w4-apiint
        }
=======
        public bool CanExecute(object parameter) => _canExecuteMethod == null || _canExecuteMethod(parameter);

        public void Execute(object parameter)
        {
            _executeMethod(parameter);
            ExecutedEvent?.Invoke(this, new FenterixValueEventArgs<IFenterixCommandContext>(
                new FenterixCommandContext { Command = this, DataContext = parameter }));
        }

        public void RaiseCanExecuteChangedEvent() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
>>>>>>> w4-media3
    }
}
