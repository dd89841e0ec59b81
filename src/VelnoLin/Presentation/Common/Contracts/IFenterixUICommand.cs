using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>
    /// All FenterixCommands should inherit this interface.
    /// </summary>
    public interface IFenterixUICommand : ICommand
    {
        /// <summary>
        /// Raises CanExecuteChanged event.
        /// </summary>
        void RaiseCanExecuteChanged();

        /// <summary>
        /// Raises CanExecuteChanged event with a specified sender.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        void RaiseCanExecuteChanged(object sender);
    }

    /// <summary>
    /// The generic IFenterixUICommand.
    /// </summary>
    /// <typeparam name="TParam">The parameter type being used to interact with the command logic.</typeparam>
    public interface IFenterixUICommand<in TParam> : IFenterixUICommand
    {
        /// <summary>
        /// Typed counterpart of ICommand.Execute. Because TParam is contravariant, a command for a
        /// base type can stand in where a derived type is expected.
        /// </summary>
        void Execute(TParam parameter);

        /// <summary>
        /// Typed counterpart of ICommand.CanExecute, taking the same TParam.
        /// </summary>
        bool CanExecute(TParam parameter);
    }
}
