#region
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Properties;

#endregion

namespace VelnoLin.Tools.Extensions.Commands
{
    /// SRS-FENTERIX-ALG-0003 BEG
    /// <summary>
    /// SRS-FENTERIX-ALG-0003 FenterixCommandManager Class
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming",
        Justification = "[FENTERIX-CSC]")]
    public class FenterixCommandManager : IFenterixCommandManager
    {
    #region Fields
        private readonly ILoggerService _loggerService;
        private readonly IList<ViewCommandManager> _viewCommandManagerList;

    #region Logger
        /// <summary>
        /// FenterixLogger instance.
        /// </summary>
        private readonly ILogger _logger;
    #endregion
    #endregion

    #region Constructors

        //// SRS-FENTERIX-BLD-0003 Begin
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixCommandManager"/> class.
        /// </summary>
        /// <param name="loggerService">Reference to the FenterixLoggerService.</param>
        public FenterixCommandManager(ILoggerService loggerService)
        {
            Assertion.NotNull(loggerService, () => loggerService);

            _loggerService = loggerService;
            // One ViewCommandManager per view id, with Guid.Empty reserved for global commands.
            // The list is not synchronised.
            _viewCommandManagerList = new List<ViewCommandManager>();

            _logger = loggerService.GetLogger(GetType());
        }
        //// SRS-FENTERIX-BLD-0003 End
    #endregion

    #region Methods

        //// SRS-FENTERIX-FNC-0019 Begin
        /// <summary>
        /// Creates an IFenterixCommand that can be later registered via RegisterCommand or RegisterCommands.
        /// </summary>
        /// <param name="key">The command key, must be non-null, non-empty, and unique, used subsequently as a unique id for the command.</param>
        /// <param name="category">The context category that the command will be associated with.</param>
        /// <param name="executeMethod">The execute action.</param>
        /// <param name="canExecuteMethod">A single parameter function that will determine if the command can execute.</param>
        /// <returns>An IFenterixCommand.</returns>
        /// <exception cref="FenterixInvalidArgumentException">Parameter key is null or empty; or parameter executeMethod is null.</exception>
        public IFenterixCommand CreateCommand(
            string key,
            ContextCategory category,
            Action<object> executeMethod,
            Func<object, bool> canExecuteMethod)
        {
            Assertion.NotNullOrEmpty(key, () => key);
            Assertion.NotNull(executeMethod, () => executeMethod);

            var command = new FenterixCommand(executeMethod, canExecuteMethod)
            {
                Key = key,
                Category = category
            };

            return command;
        }
        //// SRS-FENTERIX-FNC-0019 End

        //// SRS-FENTERIX-FNC-0022 Begin
        /// <summary>
        /// Gets the registered commands associated with a specific view.
        /// </summary>
        /// <param name="associatedViewId">The id of the associated view.</param>
        /// <returns>A list of FenterixCommands.</returns>
        public IList<IFenterixCommand> GetRegisteredCommands(Guid associatedViewId)
        {
            ViewCommandManager viewManager = GetViewCommandManager(associatedViewId);
            if (viewManager == null)
            {
                // An unknown view yields a new empty list rather than null, so callers can
                // enumerate without a check. Writes to that list are not kept.
                return new List<IFenterixCommand>();
            }

            // This hands out the view manager's own list rather than a copy.
            return viewManager.RegisteredCommands;
        }
        //// SRS-FENTERIX-FNC-0022 End

        //// SRS-FENTERIX-FNC-0256 Begin
        /// <summary>
        /// Gets the registered commands of a given category which belong to a view with the specified GUID.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="associatedViewId">The Id of the associated view.</param>
        /// <returns>Gets registered commands contained within the current session.</returns>
        public IList<IFenterixCommand> GetRegisteredCommands(ContextCategory category, Guid associatedViewId)
        {
            // Each command in the category must carry an OrderHint that int.Parse accepts; a null
            // or non-numeric hint throws here, and the sort happens only after filtering, so hints
            // in other categories are never parsed.
            return GetRegisteredCommands(associatedViewId)
                .Where(command => command.Category == category)
                .ToList()
                .OrderBy(i => int.Parse(i.OrderHint))
                .ToList();
        }
        //// SRS-FENTERIX-FNC-0256 End

        //// SRS-FENTERIX-FNC-0142 Begin
        /// <summary>
        /// Gets the registered commands that have the specified shortcut sequence
        /// that belong to the view with the specified GUID.
        /// </summary>
        /// <param name="shortcut">The IFenterixCommandShortcut details.</param>
        /// <param name="associatedViewId">The id of the associated view.</param>
        /// <returns>
        /// Returns the first instance of the registered command matching
        /// the specified shortcut else <code>null</code>.
        /// </returns>
        public IFenterixCommand GetCommandByShortcut(
            IFenterixCommandShortcut shortcut, Guid associatedViewId)
        {
            if (shortcut == null)
            {
                return null;
            }

            // check for command owned by view
            ViewCommandManager viewCommandManager = GetViewCommandManager(associatedViewId);
            // A view that has its own manager is searched first; the global commands are searched
            // when the view has no manager or no command for this shortcut.
            if (viewCommandManager != null)
            {
                var viewCommand = viewCommandManager.GetCommandByShortcut(shortcut);
                if (viewCommand != null)
                {
                    return viewCommand;
                }
            }

            // otherwise, check global command
            viewCommandManager = GetViewCommandManager(Guid.Empty);
            if (viewCommandManager != null)
            {
                return viewCommandManager.GetCommandByShortcut(shortcut);
            }

            return null;
        }
        //// SRS-FENTERIX-FNC-0142 End

        //// SRS-FENTERIX-FNC-0259 Begin
        /// <summary>
        /// Gets navigation commands for each page.  This returns an ordered dictionary to ensure correct order of the
        /// commands.
        /// </summary>
        /// <returns>Ordered list of navigation commands that belong to the associated.</returns>
        public Dictionary<Guid, IFenterixCommand> GetNavigationCommands()
        {
            var sortedCommands = new Dictionary<Guid, IFenterixCommand>();
            foreach(ViewCommandManager viewCommandManager in _viewCommandManagerList)
            {
                // The Guid.Empty manager holds global commands, which belong to no page and so are
                // left out of navigation.
                if (Guid.Empty != viewCommandManager.ViewId)
                {
                    // Only the first Navigation command of each view is taken, so a view adds at
                    // most one entry and the Add below never sees a duplicate ViewId.
                    IFenterixCommand command = viewCommandManager.RegisteredCommands.FirstOrDefault(c => c.Category == ContextCategory.Navigation);
                    if (command != null)
                    {
                        sortedCommands.Add(viewCommandManager.ViewId, command);
                    }
                }
            }

            // Views are ranked by the OrderHint of their first Navigation command, and each hint
            // must parse as an integer or the whole call throws. The sorted pairs are copied into
            // a new Dictionary in that order, and the result relies on enumeration following
            // insertion order.
            return sortedCommands.OrderBy(i => int.Parse(i.Value.OrderHint)).ToDictionary(pair => pair.Key, pair=>pair.Value);
        }
        //// SRS-FENTERIX-FNC-0259 End

        //// SRS-FENTERIX-FNC-0012 Begin
        /// <summary>
        /// Registers a command against an associated view.
        /// </summary>
        /// <param name="command">An IFenterixCommand to register.</param>
        /// <param name="associatedViewId">The GUID of the associated view.</param>
        /// <exception cref="FenterixInvalidArgumentException">Thrown if parameter command is null or if command.Key is registered already.</exception>
        public void RegisterCommand(IFenterixCommand command, Guid associatedViewId)
        {
            Assertion.NotNull(command, () => command);
            Assertion.NotNullOrEmpty(command.Key, () => command.Key);

            ViewCommandManager viewCommandManager = GetViewCommandManager(associatedViewId);
            // A manager is created lazily on the first registration for a view; from then on it
            // stays in the list for the lifetime of this instance.
            if (viewCommandManager == null)
            {
                viewCommandManager = new ViewCommandManager(_loggerService, associatedViewId);
                _viewCommandManagerList.Add(viewCommandManager);
            }

            // A duplicate key is rejected inside the view manager, as the exception documentation
            // above states, and in that case the event below is not raised.
            viewCommandManager.RegisterCommand(command);

            RaiseRegisteredCommandsChanged();
        }
        //// SRS-FENTERIX-FNC-0012 End

        //// SRS-FENTERIX-FNC-0013 Begin
        /// <summary>
        /// Registers a collections of commands against an associated view.
        /// </summary>
        /// <param name="commands">An enumerable list of commands.</param>
        /// <param name="associatedViewId">The GUID of the associated view.</param>
        /// <exception cref="FenterixInvalidArgumentException">Parameter commands is null.</exception>
        public void RegisterCommands(IEnumerable<IFenterixCommand> commands, Guid associatedViewId)
        {
            // ToArray runs before the assertion, so a null commands argument fails here with the
            // runtime's own exception rather than through the assertion. Copying the sequence also
            // keeps the loop from being affected if the caller's collection changes while the
            // commands are registered.
            var commandList = commands.ToArray();
            Assertion.NotNull(commandList, () => commandList);

            foreach (IFenterixCommand command in commandList)
            {
                try
                {
                    // Each successful registration raises RegisteredCommandsChanged, and one more
                    // is raised after the loop, so a batch of N commands produces N+1
                    // notifications. With an empty batch, only the final one is raised.
                    RegisterCommand(command, associatedViewId);
                }
                catch (FenterixInvalidArgumentException)
                {
                    _logger.WarnFormat("Duplicate command with key = '{0}' ignored during RegisterCommands().", command.Key);
                }
            }

            RaiseRegisteredCommandsChanged();
        }
        //// SRS-FENTERIX-FNC-0013 End

        //// SRS-FENTERIX-FNC-0014 Begin
        /// <summary>
        /// Unregisters a command from the associated view.
        /// </summary>
        /// <param name="commandId">The key matching the command to unregister.</param>
        /// <param name="associatedViewId">The GUID of the associated view.</param>
        /// <exception cref="FenterixInvalidArgumentException">Parameter commandId is null or empty.</exception>
        /// <exception cref="FenterixElementNotFoundException">Thrown if ViewId not found.</exception>
        public void UnregisterCommand(string commandId, Guid associatedViewId)
        {
            Assertion.NotNullOrEmpty(commandId, () => commandId);

            ViewCommandManager viewCommandManager = GetViewCommandManager(associatedViewId);
            if (viewCommandManager == null)
            {
                // A view that never registered anything has no manager, so unregistering from it
                // is treated as an error instead of a no-op.
                throw new FenterixElementNotFoundException(string.Format(ExceptionResources.UnregisterCommandError_AssociatedViewUnknown, commandId, associatedViewId));
            }

            // Unlike RegisterCommand, this raises no RegisteredCommandsChanged, so listeners are
            // not told about a single unregister. The view's manager stays in the list even when
            // its last command is removed.
            viewCommandManager.UnregisterCommand(commandId);
        }
        //// SRS-FENTERIX-FNC-0014 End

        //// SRS-FENTERIX-FNC-0015 Begin
        /// <summary>
        /// Unregisters a collection of commands from the associated view.
        /// </summary>
        /// <param name="commands">An enumerable list of commands.</param>
        /// <param name="associatedViewId">The GUID of the associated view.</param>
        /// <exception cref="FenterixInvalidArgumentException">Parameter commands is null or empty.</exception>
        public void UnregisterCommands(IEnumerable<IFenterixCommand> commands, Guid associatedViewId)
        {
            var commandList = commands.ToArray();
            Assertion.NotNull(commandList, () => commandList);

            foreach (IFenterixCommand command in commandList)
            {
                try
                {
                    // Each entry is dereferenced for its Key, so a null entry throws out of the
                    // loop. A null or empty key throws FenterixInvalidArgumentException, which is not
                    // caught here, so it stops the batch.
                    UnregisterCommand(command.Key, associatedViewId);
                }
                catch (FenterixElementNotFoundException)
                {
                    _logger.WarnFormat("Unknown command with key = '{0}' ignored during UnregisterCommands().", command.Key);
                }
            }

            // UnregisterCommand itself raises no event, so this is the only notification an
            // unregister produces, and it is raised even when every key was unknown.
            RaiseRegisteredCommandsChanged();
        }
        //// SRS-FENTERIX-FNC-0015 End

        //// SRS-FENTERIX-LLR-VELNOLIN-0364 Begin
        public event Action<object, EventArgs> RegisteredCommandsChanged;

        /// <summary>
        /// Raises RegisteredCommandsChanged event with empty arguments.
        /// </summary>
        protected void RaiseRegisteredCommandsChanged()
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            var handler = RegisteredCommandsChanged;
            handler?.Invoke(this, new EventArgs());
        }
        //// SRS-FENTERIX-LLR-VELNOLIN-0364 End

    #region Helper Methods
        private ViewCommandManager GetViewCommandManager(Guid associatedViewId)
        {
            // A linear search over the managers; there is at most one manager per view id, because
            // RegisterCommand adds one only when this lookup returns null.
            return _viewCommandManagerList.FirstOrDefault(x => x.ViewId == associatedViewId);
        }
    #endregion
    #endregion
    }
}
