namespace VelnoLin.Tools.Extensions.Commands.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Tools.Commands.Contracts;
    using Tools.Context;

    /// <summary>
    /// Allows to manage commands.
    /// </summary>
    public interface IFenterixCommandManager
    {
        /// <summary>
        /// Creates a command instance.
        /// </summary>
        /// <param name="key">The command<see cref="string"/>.</param>
        /// <param name="category">The category<see cref="ContextCategory"/>.</param>
        /// <param name="executeMethod">The execute method.</param>
        /// <param name="canExecuteMethod">The can execute method.</param>
        /// <returns>The <see cref="IFenterixCommand"/>.</returns>
        IFenterixCommand CreateCommand(string key, ContextCategory category, Action<object> executeMethod,
                                  Func<object, bool> canExecuteMethod);

        /// <summary>
        /// Gets the commands registered for the given view.
        /// </summary>
        /// <returns>The <see cref="IList&lt;ICommand&gt;"/>.</returns>
        IList<IFenterixCommand> GetRegisteredCommands(Guid associatedViewId);

        /// <summary>
        /// Gets the commands registered for the given category and view.
        /// </summary>
        /// <param name="category">The category<see cref="ContextCategory"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        /// <returns>The <see cref="IList&lt;ICommand&gt;"/>.</returns>
        IList<IFenterixCommand> GetRegisteredCommands(ContextCategory category, Guid associatedViewId);

        /// <summary>
        /// Gets a command based on given shortcut.
        /// </summary>
        /// <param name="shortcut">The shortcut<see cref="IFenterixCommandShortcut"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        /// <returns>The <see cref="IFenterixCommand"/>.</returns>
        IFenterixCommand GetCommandByShortcut(IFenterixCommandShortcut shortcut, Guid associatedViewId);

        /// <summary>
        /// Gets all navigation commands.
        /// </summary>
        /// <returns>The <see cref="Dictionary{Guid, IFenterixCommand}"/>.</returns>
        Dictionary<Guid, IFenterixCommand> GetNavigationCommands();

        /// <summary>
        /// Registers given command.
        /// </summary>
        /// <param name="command">The command<see cref="IFenterixCommand"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        void RegisterCommand(IFenterixCommand command, Guid associatedViewId);

        /// <summary>
        /// Registers given commands.
        /// </summary>
        /// <param name="commands">The commands<see cref="IEnumerable{IFenterixCommand}"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        void RegisterCommands(IEnumerable<IFenterixCommand> commands, Guid associatedViewId);

        /// <summary>
        /// Unregisters given command.
        /// </summary>
        /// <param name="commandId">The commandId<see cref="string"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        void UnregisterCommand(string commandId, Guid associatedViewId);

        /// <summary>
        /// Unregisters given commands.
        /// </summary>
        /// <param name="commands">The commands<see cref="IEnumerable{IFenterixCommand}"/>.</param>
        /// <param name="associatedViewId">The associatedViewId<see cref="Guid"/>.</param>
        void UnregisterCommands(IEnumerable<IFenterixCommand> commands, Guid associatedViewId);

        /// <summary>
        /// Event to listen for changes in the registered commands.
        /// </summary>
        event Action<object, EventArgs> RegisteredCommandsChanged;
    }
}
