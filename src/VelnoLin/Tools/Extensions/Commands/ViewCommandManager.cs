/*
 * Keeps the commands registered for one view, identified by a Guid, and finds them by key or by
 * shortcut. Registration rejects a second command with a key that is already registered. It also
 * strips from the incoming command any shortcut that a registered command already holds, logging a
 * warning for each one. Unregistration removes a command by key and throws when the key is
 * unknown.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Commands
{
    internal class ViewCommandManager
    {
        private readonly List<IFenterixCommand> _commands;
        private readonly Guid _viewId;
        private readonly ILogger _logger;

        public ViewCommandManager(ILoggerService loggerService, Guid associatedViewId)
        {
            Assertion.NotNull(loggerService, () => loggerService);

            _commands = new List<IFenterixCommand>();
            _viewId = associatedViewId;
            _logger = _logger ?? loggerService.GetLogger(GetType());
        }

        public Guid ViewId => _viewId;

        /// <summary>
        /// Wraps the live list, so later registrations show through without copying.
        /// </summary>
        public ReadOnlyCollection<IFenterixCommand> RegisteredCommands => _commands.AsReadOnly();

        public IFenterixCommand GetCommandById(string commandId)
        {
            // Key matching uses case-sensitive ordinal string equality, and the result is null
            // when nothing matches.
            return _commands.FirstOrDefault(fenterixCommand => fenterixCommand.Key == commandId);
        }

        public IFenterixCommand GetCommandByShortcut(IFenterixCommandShortcut shortcut)
        {
            // Commands whose Shortcuts is null are skipped, and a shortcut matches by its type's
            // default equality.
            return _commands.FirstOrDefault(fenterixCommand => fenterixCommand.Shortcuts != null && fenterixCommand.Shortcuts.Contains(shortcut));
        }

        public void RegisterCommand(IFenterixCommand command)
        {
            Assertion.NotNull(command, () => command);
            Assertion.NotNullOrEmpty(command.Key, () => command.Key);

            if (GetCommandById(command.Key) != null)
            {
                throw new FenterixInvalidArgumentException(String.Format(ExceptionResources.CommandWithSameKeyAlreadyRegistered, command.Key));
            }

            if (command.Shortcuts != null)
            {
                // The set also drops repeats within the command's own array: shortcuts A, B, A,
                // where B is already owned, yield only A, and the array order may change.
                HashSet<IFenterixCommandShortcut> shortcuts = new HashSet<IFenterixCommandShortcut>(command.Shortcuts);

                IFenterixCommandShortcut[] shortcutsArr = command.Shortcuts;
                for (int i = 0; i < shortcutsArr.Length; i++)
                {
                    IFenterixCommandShortcut shortcut = shortcutsArr[i];
                    // Only already-registered commands are searched, because this command is added
                    // after the loop.
                    IFenterixCommand commandByShortcut = GetCommandByShortcut(shortcut);
                    if (commandByShortcut != null)
                    {
                        _logger.WarnFormat("Command Shortcut {0} with key {1} is already registered with key {2}", shortcut, command.Key, commandByShortcut.Key);
                        shortcuts.Remove(shortcut);
                    }
                }

                // Overwrites the shortcuts on the caller's command object before it is stored.
                command.Shortcuts = shortcuts.ToArray();
            }

            _commands.Add(command);
        }

        public void UnregisterCommand(string commandId)
        {
            Assertion.NotNullOrEmpty(commandId, () => commandId);

            IFenterixCommand command = GetCommandById(commandId);

            if (command != null)
            {
                // Reached only when the key is found, while unknown keys fall through to the
                // exception.
                _commands.Remove(command);
                return;
            }

            throw new FenterixElementNotFoundException(String.Format(ExceptionResources.UnregisterCommandError_Unknown, commandId));
        }
    }
}
