using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Common.Resources.Properties;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Sidexis.Client
{
    /// <summary>
    /// The client's command line. The modules register their commands while they initialize ("/p &lt;patientId&gt;" of the
    /// patient management, "*" for the files to import of the import module); the start then hands over the program's
    /// arguments. A registered command takes the arguments up to the next registered command, "/p" its one value;
    /// arguments that stand before any command or after the value of "/p" are files, handed to "*" (with their switches,
    /// such as "/d" of a Wrap&amp;Go medium). A
    /// switch that no module registered, or files while no module imports, is refused with a message.
    /// </summary>
    public class CommandLineHandler : ICommandLineHandler
    {
        public const string FilesCommand = "*";

        private const string PatientCommand = "/p";

        private readonly Dictionary<string, Action<List<string>>> _commands = new Dictionary<string, Action<List<string>>>(StringComparer.OrdinalIgnoreCase);
        private readonly ILogger _logger;
        private readonly IFenterixEventAggregator _eventAggregator;

        public CommandLineHandler(ILoggerService loggerService, IFenterixEventAggregator eventAggregator)
        {
            _logger = loggerService.GetLogger(GetType());
            _eventAggregator = eventAggregator;
        }

        public void RegisterCommand(string command, Action<List<string>> action)
        {
            _commands[command] = action;
        }

        /// <summary>
        /// Runs each command of the arguments with its own arguments, in their order. A failing command is reported
        /// and the others still run.
        /// </summary>
        public void Execute(IEnumerable<string> arguments)
        {
            var calls = new List<KeyValuePair<string, List<string>>>();
            foreach (var argument in arguments)
            {
                if (argument != FilesCommand && _commands.ContainsKey(argument) || calls.Count == 0 && IsSwitch(argument))
                {
                    calls.Add(new KeyValuePair<string, List<string>>(argument, new List<string>()));
                }
                else
                {
                    if (calls.Count == 0 || string.Equals(calls.Last().Key, PatientCommand, StringComparison.OrdinalIgnoreCase) && calls.Last().Value.Count == 1)
                    {
                        calls.Add(new KeyValuePair<string, List<string>>(FilesCommand, new List<string>()));
                    }

                    calls.Last().Value.Add(argument);
                }
            }

            foreach (var call in calls)
            {
                Execute(call.Key, call.Value);
            }
        }

        private void Execute(string command, List<string> arguments)
        {
            var parameter = command == FilesCommand ? string.Join(" ", arguments) : command;
            if (!_commands.TryGetValue(command, out var action))
            {
                _logger.Warn($"Command line parameter '{parameter}' is not supported.");
                Publish(Resources.CommandLineParamNotSupported, parameter);
                return;
            }

            try
            {
                _logger.Info($"Executing command line parameter '{command}' with {arguments.Count} arguments.");
                action(arguments);
            }
            catch (Exception exception)
            {
                _logger.Error($"Command line parameter '{parameter}' failed.", exception);
                Publish(Resources.ErrorExecutingCommandLineParam, parameter);
            }
        }

        private void Publish(string format, string parameter)
        {
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(format, parameter)));
        }

        /// <summary>
        /// A switch is "/" and a name; a rooted path holds a further separator or an extension (on Windows a path does
        /// not start with "/" at all).
        /// </summary>
        private static bool IsSwitch(string argument)
        {
            return argument.Length > 1 && argument[0] == '/' && argument.IndexOfAny(new[] { '/', '\\', '.' }, 1) < 0;
        }
    }
}
