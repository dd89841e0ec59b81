/*
 * Captures once, at construction, every other running process with the same name as the given one,
 * plus the distinct session ids of those running in a different session. Callers can then get the
 * user of the first such session through Win32WtsApiHelper, or bring the first other instance's
 * main window to the top. The captured Process objects are held here and released by Dispose.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.Processes
{
    public sealed class SingleProcessInstanceManager : IDisposable
    {
        private readonly Process[] _otherProcesses;
        private readonly int[] _otherSessions;
        private bool _disposed; // Default=false

        public SingleProcessInstanceManager(Process processContext)
        {
            if (processContext == null)
                throw new ArgumentNullException(nameof(processContext));

            _otherProcesses = Process.GetProcessesByName(processContext.ProcessName).Where(process => process.Id != processContext.Id).ToArray();
            _otherSessions = _otherProcesses.Where(process => process.SessionId != processContext.SessionId).Select(process => process.SessionId).Distinct().ToArray();
        }

        public string TryGetFirstUserOfAnotherSession()
        {
            // Null when no other instance exists or all of them share the current session.
            if (!_otherSessions.Any())
                return null;

            return Win32WtsApiHelper.GetUsername(_otherSessions.First());
        }

        public bool SwitchToFirstAlreadyRunningInstance()
        {
            var firstOtherProcess = _otherProcesses.FirstOrDefault();
            if (firstOtherProcess != null)
            {
                // Only the first match is tried; if it is not responding the result is false even
                // when later instances exist.
                if (firstOtherProcess.Responding)
                {
                    ProcessHandler.BringProcessMainWindowToTop(firstOtherProcess);
                    return true;
                }
            }

            return false;
        }

        #region Disposable Pattern

        public void Dispose()
        {
            OnDispose();
            GC.SuppressFinalize(this);
        }

        private void OnDispose()
        {
            if (_disposed)
                return;

            foreach (var process in _otherProcesses)
                process.Dispose();

            _disposed = true;
        }

        #endregion Disposable Pattern
    }
}
