/*
 * Runs one hidden PowerShell process for the object's lifetime and turns each command into a
 * blocking request and response call. ExecuteCommand writes the command, then an echo of a
 * per-instance GUID, to standard input, and blocks on _workflowMutex. The asynchronous output
 * handler gathers lines until that GUID appears, copies the gathered output and error lines into
 * _currentResult and _currentErrors, and releases the waiter. _cmdMutex lets only one command, or
 * Dispose, run at a time, because all calls share the collectors and snapshots. After Dispose,
 * output is ignored and new commands throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Infrastructure.Core.PowerShell
{
    public class PowerShellHandler : IDisposable
    {
        /// <summary>
        /// Marker echoed after each command; an output line equal to it ends that command's
        /// response.
        /// </summary>
        private readonly string _cmdGuid;
        /// <summary>
        /// Held for the whole of each command and for Dispose, so responses never interleave.
        /// </summary>
        private readonly SemaphoreSlim _cmdMutex;
        private readonly List<string> _errorCollector;
        private readonly ILogger _logger;
        private readonly LogLevel _logLevel;
        private readonly Process _process;
        private readonly List<string> _resultCollector;
        private readonly SemaphoreSlim _workflowMutex;

        /// <summary>
        /// Snapshots of the last completed response, written by the output handler before it
        /// releases _workflowMutex and read by ExecuteCommand after its wait.
        /// </summary>
        private string[] _currentErrors;
        private string[] _currentResult;
        private bool _isDisposed;
        private bool printCommands;

        /// <summary>
        /// The chained parameterless constructor runs first, so its startup echo is not logged, as
        /// _logger is still null then.
        /// </summary>
        public PowerShellHandler(ILogger logger, LogLevel logLevel = LogLevel.Debug)
            : this() => (_logger, _logLevel) = (logger, logLevel);

        public PowerShellHandler()
        {
            _cmdGuid = Guid.NewGuid().ToString();
            _cmdMutex = new SemaphoreSlim(1, 1);

            _errorCollector = new List<string>();
            _resultCollector = new List<string>();

            // Starts at zero so ExecuteCommand blocks until the output handler releases it, once
            // per GUID line.
            _workflowMutex = new SemaphoreSlim(0, 1);

            // A 32-bit process on 64-bit Windows is redirected away from the 64-bit System32, so
            // sysnative is used to reach the 64-bit PowerShell; otherwise powershell.exe is
            // resolved by name.
            var powerShellExe = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess
                ? Environment.ExpandEnvironmentVariables(
                    @"%SystemRoot%\sysnative\WindowsPowerShell\v1.0\powershell.exe")
                : "powershell.exe";

            var pStartInfo = new ProcessStartInfo
            {
                FileName = powerShellExe,
                RedirectStandardInput = true,

                RedirectStandardOutput = true,
                RedirectStandardError = true,

                UseShellExecute = false,
                CreateNoWindow = true
            };

            _process = new Process { StartInfo = pStartInfo };
            _process.OutputDataReceived += Process_OutputDataReceived;
            _process.ErrorDataReceived += Process_ErrorDataReceived;
            _process.Start();
            // Output and error lines are read asynchronously on other threads, which raise the two
            // handlers one line at a time.
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // A full round trip at startup, so the constructor returns only after PowerShell has
            // answered once.
            ExecuteCommand($"echo Using PowerShell \"{powerShellExe}\"");
        }

        public bool PrintCommands
        {
            get => printCommands;
            set
            {
                printCommands = value;
            }
        }

        public void Dispose()
        {
            try
            {
                Log("Disposing...");

                // Waits for any running command to finish before marking the object disposed and
                // killing the process.
                _cmdMutex.Wait();
                _isDisposed = true;

                Log("Cleaning up process...");
                _process.Kill();
            }
            finally
            {
                _cmdMutex.Release();
                Log("Disposed");
            }
        }

        public string[] ExecuteCommand(string command)
        {
            string[] result;

            try
            {
                Log($"Executing command \"{command}\"...");

                _cmdMutex.Wait();

                while (true)
                {
                    if (_isDisposed)
                        throw new ObjectDisposedException(nameof(PowerShellHandler));

                    Log($"Passing command \"{command}\" to powershell process...");
                    // The GUID echo is written after the command, so its line follows that
                    // command's output.
                    _process.StandardInput.WriteLine(command);
                    Log($"Passing acknowledge guid {_cmdGuid} to powershell process...");
                    _process.StandardInput.WriteLine("echo " + _cmdGuid);

                    Log("Waiting for response...");
                    // Released by Process_OutputDataReceived when the GUID line arrives.
                    _workflowMutex.Wait();

                    // Any error line gathered before the GUID fails the command, with the errors
                    // joined by newlines in the message; the finally still releases the mutex.
                    if (_currentErrors.Length > 0)
                        throw new PowerShellHandlerException(
                            "Executing powershell commmand \"" + command + "\" failed: " +
                            string.Join(Environment.NewLine, _currentErrors));

                    result = _currentResult;
                    break;
                }
            }
            finally
            {
                _cmdMutex.Release();
                Log($"Executed command \"{command}\"");
            }

            return result;
        }

        private void Log(string message)
        {
            if (_logger is null)
                return;

            message = "PowerShellHandler: " + message;

            // Debug logs at Debug; every other level logs at Info.
            switch (_logLevel)
            {
                case LogLevel.Debug:
                    _logger.Debug(message);
                    return;
                default:
                    _logger.Info(message);
                    return;
            }
        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (_isDisposed)
                return;

            Log("Error received: " + e.Data);
            // Locked because this handler and the output handler run on different threads and both
            // use the error list.
            lock (_errorCollector)
                _errorCollector.Add(e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (_isDisposed)
                return;

            Log("Data received: " + e.Data);

            // Every non-GUID line, including a null end-of-stream line, is kept for the current
            // response.
            if (e.Data != _cmdGuid)
            {
                _resultCollector.Add(e.Data);
                return;
            }

            try
            {
                Log("Acknowledge guid " + _cmdGuid + " received");

                // Drops the first collected line unless PrintCommands is set, and always drops the
                // last, so [a, b, c] yields [b], or [a, b] with PrintCommands. With too few lines
                // RemoveAt throws, the catch logs it, and the previous snapshots stay in place.
                if (!PrintCommands)
                    _resultCollector.RemoveAt(0);
                _resultCollector.RemoveAt(_resultCollector.Count - 1);

                _currentResult = _resultCollector.ToArray();
                _resultCollector.Clear();

                lock (_errorCollector)
                {
                    _currentErrors = _errorCollector.ToArray();
                    _errorCollector.Clear();
                }
            }
            catch (Exception ex)
            {
                _logger?.Error("Unexpected error on data receiving", ex);
            }
            finally
            {
                // Releases the waiting ExecuteCommand even after an exception, so the caller is
                // not left blocked on this response.
                _workflowMutex.Release();
                Log("Response processed");
            }
        }
    }

    public class PowerShellHandlerException : Exception
    {
        public PowerShellHandlerException(string message) : base(message)
        {
        }
    }
}
