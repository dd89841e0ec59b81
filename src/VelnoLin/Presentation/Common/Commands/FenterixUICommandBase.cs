using System;
using System.Diagnostics;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Annotations.Validation;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Presentation.Common.Commands
{
    /// <summary>
    /// Generic command that gates an action on an optional predicate and wraps it in overridable
    /// pre and post hooks; both the untyped ICommand entry points and the typed ones go through the
    /// same implementation.
    /// </summary>
    public abstract class FenterixUICommandBase<TParam> : IFenterixUICommand<TParam>
    {
        #region Private members

        private readonly Action<TParam> _executeMethod;
        private readonly Func<TParam, bool> _canExecuteMethod;
        /// <summary>
        /// Seeded with a no-op handler so the field is never null at start; the null checks when
        /// raising still cover a Remove that leaves nothing.
        /// </summary>
        private WeakMulticastDelegate _internalCanExceuteChanged = WeakMulticastDelegate.CombineUnique(null, new Action<object, EventArgs>((s, e) => { }));

        #endregion

        #region Constructors

        protected FenterixUICommandBase([NotNull] Action<TParam> executeMethod,
            Func<TParam, bool> canExecuteMethod)
        {
            // The execute action is required; the can-execute predicate may be null, which means
            // the command is always allowed.
            Assertion.NotNull(executeMethod, () => executeMethod);
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        #endregion

        #region IFenterixUICommand<TParam> members

        /// <summary>
        /// Is kept internally as a WeakMulticastDelegate which lives on even after the receiver is garbage collected. As all registered handlers have to be manually removed then.
        /// </summary>
        /// <seealso cref="ICommand.CanExecuteChanged" />
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // CombineUnique keeps a handler from being stored twice when the same delegate is
                // added more than once.
                _internalCanExceuteChanged = WeakMulticastDelegate.CombineUnique(_internalCanExceuteChanged, value); 
                // Handlers are also hooked to the WPF requery cycle, so they fire both on explicit
                // raises and whenever CommandManager suggests a requery; removal must undo both.
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _internalCanExceuteChanged = WeakMulticastDelegate.Remove(_internalCanExceuteChanged, value);
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Operation :
        /// - Check CanExecute on the command, passed with parameter. Throw NotAllowed Exception if it return false
        /// - Check if there is a speciifed method which execute the command. Throw Invalid Operation if not
        /// - Execute the process which contained in the method
        /// </summary>
        /// <param name="parameter">Designates the command parameter.</param>
        public void Execute(object parameter)
        {
            // The cast throws for a parameter of the wrong type; a null parameter only passes when
            // TParam is a reference or nullable type.
            ExecuteImpl((TParam)parameter);
        }

        /// <summary>Determines whether the command can be executed with the given parameter.</summary>
        /// <param name="parameter">Designates the parameter.</param>
        /// <returns>returns a Boolean.</returns>
        public bool CanExecute(object parameter)
        {
            // Same cast rule as Execute, so a binding passing a mismatched parameter fails here
            // rather than returning false.
            return CanExecuteImpl((TParam)parameter);
        }

        /// <summary>
        /// Operation :
        /// - Check CanExecute on the command, passed with parameter. Throw NotAllowed Exception if it return false
        /// - Check if there is a speciifed method which execute the command. Throw Invalid Operation if not
        /// - Execute the process which contained in the method
        /// </summary>
        /// <param name="parameter">Designates the command parameter.</param>
        [DebuggerNonUserCode]
        public void Execute(TParam parameter)
        {
            ExecuteImpl(parameter);
        }

        /// <summary>Determines whether the command can be executed with the given parameter.</summary>
        /// <param name="parameter">Designates the parameter.</param>
        /// <returns>returns a Boolean.</returns>
        public bool CanExecute(TParam parameter)
        {
            return CanExecuteImpl(parameter);
        }

        /// <summary>Raises the CanExecuteChanged event with this command as sender.</summary>
        public void RaiseCanExecuteChanged()
        {
            // Only handlers added through this event are raised here; requery-only listeners are
            // not involved.
            _internalCanExceuteChanged?.InvokeSafe(this, EventArgs.Empty);
        }

        /// <summary>Raises the CanExecuteChanged event with the given sender.</summary>
        /// <param name="sender">Designates the sender.</param>
        public void RaiseCanExecuteChanged(object sender)
        {
            _internalCanExceuteChanged?.InvokeSafe(sender, EventArgs.Empty);
        }

        #endregion

        #region Protected members 

        /// <summary>
        /// This is a sub layer operation of execute
        /// checks permissions and executed the parameter of the command
        /// </summary>
        /// <exception cref="FenterixNotAllowedException"></exception>
        /// <exception cref="FenterixInvalidOperationException"></exception>
        /// <param name="parameter">Parameter of the command</param>
        [DebuggerNonUserCode]
        protected void ExecuteImpl(TParam parameter)
        {
            // Calling Execute while the predicate says no is treated as an error, not a silent
            // skip, so callers should check CanExecute first.
            if (!CanExecute(parameter))
                throw new FenterixNotAllowedException();

            if (_executeMethod == null)
                throw new FenterixInvalidOperationException();

            // A false from PreExecute cancels quietly: neither the action nor PostExecute runs and
            // no exception is thrown.
            if (!PreExecute(parameter))
                return;

            _executeMethod(parameter);
            // PostExecute is skipped if the action throws, so it cannot be relied on for cleanup.
            PostExecute(parameter);
        }

        /// <summary>
        /// This is a sub level operation of canexecute
        /// checks permission for the executed command
        /// </summary>
        /// <param name="parameter">Parameter of the command</param>
        /// <returns>bool type returns the specific permission for the command</returns>
        protected bool CanExecuteImpl(TParam parameter)
        {
            if (_executeMethod == null)
                return false;

            // No predicate means allowed; with one, its result decides.
            return _canExecuteMethod?.Invoke(parameter) ?? true;
        }

        /// <summary>
        /// Override this method, if some specific operations should be done before execution.
        /// </summary>
        /// <param name="parameter">Parameter of the command</param>
        /// <returns>
        /// Returns true, if further execution is allowed
        /// Returns false, if it should not be continued
        /// </returns>
        protected virtual bool PreExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Override this method, if some specific operations should be done after execution.
        /// </summary>
        /// <param name="parameter">Parameter of the command</param>
        protected virtual void PostExecute(object parameter)
        {
        }

        #endregion
    }
}
