/*
 * Adapts parameterless and typed delegates to the FenterixUICommandBase constructor, wrapping an
 * Action or Func<bool> in lambdas that ignore the command parameter.
 */
using System;

namespace VelnoLin.Presentation.Common.Commands
{
    public class FenterixUICommand : FenterixUICommandBase<object>
    {
        public FenterixUICommand(Action<object> executeMethod) : base(executeMethod, null)
        {
        }

        public FenterixUICommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod)
        {
        }

        public FenterixUICommand(Action executeMethod) : base(o => executeMethod(), null)
        {
        }

        /// <summary>
        /// A null canExecute stays null rather than being wrapped, so the base receives no
        /// predicate.
        /// </summary>
        public FenterixUICommand(Action executeMethod, Func<bool> canExecute) : base(o => executeMethod(), canExecute == null ? null : new Func<object, bool>(o => canExecute()))
        {
        }
    }

    public class FenterixUICommand<TParameter> : FenterixUICommandBase<TParameter>
    {
        /// <summary>
        /// Unlike the non-generic single-delegate constructors, this one passes a predicate that
        /// always returns true instead of null.
        /// </summary>
        public FenterixUICommand(Action<TParameter> executeMethod) : base(executeMethod, o => true)
        {
        }

        public FenterixUICommand(Action<TParameter> executeMethod, Func<TParameter, bool> canExecuteMethod) : base(o => executeMethod(o), canExecuteMethod == null ? null : new Func<TParameter, bool>(o => canExecuteMethod(o)))
        {
        }
    }
}
