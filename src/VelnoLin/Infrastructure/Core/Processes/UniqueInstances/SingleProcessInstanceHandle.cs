/*
 * Keeps a second copy of the app from running by taking ownership of a named system mutex that all
 * processes using the same identifier share. The constructor opens or creates the mutex without
 * owning it. CheckWhetherAnotherInstanceIsAlreadyRunning then tries to own it within the timeout
 * and can also ask ProcessHandler about processes with the same name. _hasHandle records whether
 * ownership was gained, and Dispose reads it to decide whether to release the mutex before closing
 * it.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace VelnoLin.Infrastructure.Core.Processes.UniqueInstances
{
    /// <summary>
    /// Creates a windows <see cref="Mutex"/> handle.
    /// https://docs.microsoft.com/en-us/dotnet/api/system.threading.mutex.waitone?view=netframework-4.8#remarks
    /// </summary>
    public sealed class SingleProcessInstanceHandle : IDisposable
    {
        private readonly string _instanceIdentification;
        private readonly TimeSpan _checkWaitTimeOut;
        private readonly Mutex _processMutex;

        /// <summary>
        /// True only while this object owns the mutex; disposal reads it to decide whether
        /// ReleaseMutex is called.
        /// </summary>
        private bool _hasHandle;
        private bool _disposed;

        public SingleProcessInstanceHandle(string instanceIdentification, TimeSpan checkWaitTimeOut)
        {
            if (string.IsNullOrWhiteSpace(instanceIdentification))
                throw new ArgumentNullException(nameof(instanceIdentification), "instanceIdentification cannot be null or whitespace.");

            _instanceIdentification = instanceIdentification;
            _checkWaitTimeOut = checkWaitTimeOut;

            var mutexSecurity = new MutexSecurity();
            // The WorldSid rule grants every account full control, so processes running under
            // different users can open the same named mutex.
            var customMutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            mutexSecurity.AddAccessRule(customMutexRule);

            // initiallyOwned is false, so ownership comes only from the later WaitOne; createdNew
            // is discarded, so whether the mutex already existed plays no part in the result.
            _processMutex = new Mutex(false, instanceIdentification, out var createdNew, mutexSecurity);
        }

        /// <summary>
        /// Verifies whether another instance of the currently running app is already in progress.
        /// There can be only one instance per instance uid name.
        /// </summary>
        public SingleProcessInstanceCheckResult CheckWhetherAnotherInstanceIsAlreadyRunning(bool compareProcessNames = true)
        {
            try
            {
                // Waits up to _checkWaitTimeOut, and a zero TimeSpan tests once without blocking;
                // true means the calling thread now owns the mutex.
                _hasHandle = _processMutex.WaitOne(_checkWaitTimeOut, false);
                // Because || short-circuits, the process-name comparison runs only after the mutex
                // was actually acquired.
                if (!_hasHandle || (compareProcessNames && ProcessHandler.IsAnotherProcessWithSameNameAlreadyRunning()))
                {
                    _hasHandle = false; // Has handle should allow the instance to be restarted after mutex is released.
                    return new SingleProcessInstanceCheckResult(UniqueProcessInstanceCheckEnum.AnotherInstanceIsAlreadyRunning, 
                                                                "Another process with the instance uid " + _instanceIdentification + " is already running.");
                }
            }
            catch (AbandonedMutexException ex)
            {
                // An abandoned mutex is still granted to the waiting thread, so ownership is
                // recorded and the check counts as passed.
                _hasHandle = true;
                // This may occur when the occurrence has been terminated by task manager or xnview like applications.
                return new SingleProcessInstanceCheckResult(UniqueProcessInstanceCheckEnum.NoOtherInstanceIsAlreadyRunning,
                                                            string.Format("No other process with the instance uid {0} is already running. {1}",
                                                            _instanceIdentification,
                                                            "An AbandonedMutexException has occurred='" + ex.Message + "'."));
            }
            catch (Exception ex)
            {
                // If the process-name comparison throws after WaitOne succeeded, _hasHandle stays
                // true and Dispose still releases the mutex.
                return new SingleProcessInstanceCheckResult(UniqueProcessInstanceCheckEnum.CheckResultedInAnError,
                                                            "Error while checking whether another process with the instance id " + _instanceIdentification + " is already running. Details:'" + ex.Message + "'");
            }

            return new SingleProcessInstanceCheckResult(UniqueProcessInstanceCheckEnum.NoOtherInstanceIsAlreadyRunning,
                "No other process with the instance uid " + _instanceIdentification + " is already running.");
        }

        #region Dispose
        public void Dispose()
        {
            OnDispose();
            GC.SuppressFinalize(this);
        }

        private void OnDispose()
        {
            // Makes a repeated Dispose call do nothing after the first one.
            if (_disposed) return;
            if (_hasHandle)
            {
                // ReleaseMutex throws unless called on the thread that acquired the mutex, so
                // Dispose belongs on the thread that ran the check.
                _processMutex?.ReleaseMutex();
            }

            _processMutex?.Dispose(); // Release kernel objects.
            _disposed = true;
        }

        ~SingleProcessInstanceHandle()
        {
            // The finalizer thread never owns the mutex, so only the kernel handle is closed here.
            _hasHandle = false;
            OnDispose();
        }

        #endregion
    }
}
