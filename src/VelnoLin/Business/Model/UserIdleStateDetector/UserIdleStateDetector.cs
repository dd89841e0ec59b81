/*
 * Tracks whether the user is idle by polling the Win32 last-input tick count once a second on a
 * threading timer, and treats a locked or logged-off Windows session as idle whatever the input.
 * Every state check runs under one shared lock that guards the enabled flag, the session flag, the
 * timeout and the current state. Checks come from three places: the timer callback, a timeout
 * change, and the static SessionSwitch event. A state change is logged and published through the
 * event aggregator without waiting for subscribers. The timer stays dormant until Start, and
 * Dispose detaches from the static event.
 */
using Microsoft.Win32;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;


namespace VelnoLin.Business.Model.UserIdleStateDetector
{
    /// <summary>
    /// VelnoLin.Business.Model.Contracts.UserIdleStateDetector.IUserIdleStateDetector
    /// </summary>
    /// <seealso cref="VelnoLin.Business.Model.Contracts.UserIdleStateDetector.IUserIdleStateDetector" />
    public sealed class UserIdleStateDetector : IUserIdleStateDetector, IDisposable
    {
        /// <summary>
        /// Layout of the Win32 structure filled by GetLastInputInfo, whose dwTime is the tick count
        /// of the last keyboard or mouse input.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            /// <summary>
            /// Two sequential uints marshal to 8 bytes, and cbSize must carry this value before the
            /// call.
            /// </summary>
            public static readonly uint Size = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO));

            [MarshalAs(UnmanagedType.U4)]
            public uint cbSize;

            [MarshalAs(UnmanagedType.U4)]
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        #region Private Variables
        /// <summary>
        /// The Monitor lock is re-entrant, so Start(timeout) can call ChangeIdleTimeout and Start()
        /// and CheckState can run nested without deadlocking.
        /// </summary>
        private readonly object _locker;
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly System.Threading.Timer _timer;
        private readonly ILogger _logger;
        #endregion



        #region Instantiation
        /// <summary>
        /// Create a new UserIdleStateDetector.
        /// </summary>
        public UserIdleStateDetector(IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _locker = new object();

            _eventAggregator = eventAggregator;

            // No due time is given, so the callback never fires until Start calls Change.
            _timer = new System.Threading.Timer(OnTimer);
            _logger = loggerService.GetLogger(GetType());
            
            _isEnabled = false;
            // Assumes the session is unlocked at construction, since only later switch events
            // update this flag.
            _isWindowsSessionActive = true;
            // SystemEvents is static and keeps a reference to this instance until Dispose
            // unsubscribes.
            SystemEvents.SessionSwitch += OnUserSessionSwitch;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            lock (_locker)
            {
                SystemEvents.SessionSwitch -= OnUserSessionSwitch;

                _timer.Dispose();

                // Clearing the flag under the lock makes any timer callback or check that is
                // already queued return without work.
                _isEnabled = false;
            }
        }
        #endregion

        #region IUserIdleStateDetector Members
        /// <summary>
        /// Gets the idle timeout.
        /// </summary>
        public TimeSpan IdleTimeout
        {
            get => _idleTimeout;
            private set
            {
                _idleTimeout = value;
            }
        }
        private TimeSpan _idleTimeout;

        /// <summary>
        /// Gets current detection state.
        /// </summary>
        public UserIdleDetectionState DetectionState
        {
            get => _detectionState;
            private set
            {
                _detectionState = value;
            }
        }
        private UserIdleDetectionState _detectionState;

        /// <summary>
        /// Change the idle timeout for the detector.
        /// </summary>
        /// <param name="timeout"></param>
        public void ChangeIdleTimeout(TimeSpan timeout)
        {
            lock (_locker)
            {
                // Passing an unchanged timeout is a no-op and logs nothing.
                if (IdleTimeout != timeout)
                {
                    _logger?.Info($"Change idle timeout from {IdleTimeout} to {timeout}");
                    IdleTimeout = timeout;

                    if (_isEnabled)
                    {
                        // Re-evaluates at once, so lowering the timeout below the current idle
                        // time flips to Idle without waiting for the next tick.
                        CheckState();
                    }
                }
            }
        }

        /// <summary>
        /// Start detection with the specified idle state timeout.
        /// </summary>
        /// <param name="timeout"></param>
        public void Start(TimeSpan timeout)
        {
            lock (_locker)
            {
                ChangeIdleTimeout(timeout);

                if (!_isEnabled)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Start detection with the current idle state timeout.
        /// </summary>
        public void Start()
        {
            lock (_locker)
            {
                if (!_isEnabled)
                {
                    // Due time 0 runs the first check immediately, then every 1000 ms.
                    _timer.Change(0, 1000);
                    _isEnabled = true;
                }
            }
        }

        /// <summary>
        /// Stop detection.
        /// </summary>
        public void Stop()
        {
            lock (_locker)
            {
                if (_isEnabled)
                {
                    // Disarms the timer but keeps it usable, so a later Start can resume it.
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                    _isEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns the elapsed system idle time.
        /// </summary>
        public static TimeSpan GetIdleTime()
        {
            return TimeSpan.FromMilliseconds(GetIdleTimeMs());
        }

        [SuppressMessage("Style", "IDE0042:Deconstruct variable declaration", Justification = "<Pending>")]
        public static uint GetLastActivityTickCount()
        {
            // cbSize is set before the call because the API checks it against the structure size.
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            lastInPut.cbSize = LASTINPUTINFO.Size;

            // If we have a value from the function, validate it and return it.
            if (GetLastInputInfo(ref lastInPut) == false)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return lastInPut.dwTime;
        }
        #endregion

        #region Private Members
        private static int GetIdleTimeMs()
        {
            uint idleTime = GetLastActivityTickCount();

            // Environment.TickCount is an int, it will negatively wrap and give us bad results
            // if we use it for comparison purposes, but for subtraction purposes it's fine.
            return Environment.TickCount - (int)idleTime;
        }

        private void CheckState()
        {
            lock (_locker)
            {
                // Guards calls that reach here after Stop or Dispose.
                if (!_isEnabled)
                {
                    return;
                }

                UserIdleDetectionState newDetectionState;
                UserIdleDetectionState oldDetectionState;
                oldDetectionState = DetectionState;
                if (_isWindowsSessionActive)
                {
                    // With IdleTimeout at 5 minutes, 299999 ms of idle time stays Active and
                    // 300000 ms turns Idle.
                    if (GetIdleTimeMs() < IdleTimeout.TotalMilliseconds)
                    {
                        newDetectionState = UserIdleDetectionState.Active;
                    }
                    else
                    {
                        newDetectionState = UserIdleDetectionState.Idle;
                    }
                }
                else
                {
                    // A locked or logged-off session counts as idle even if input timing says
                    // otherwise.
                    newDetectionState = UserIdleDetectionState.Idle;
                }

                // The state starts at the enum's default value, so the first check only raises an
                // event if the computed state differs from that default.
                if (newDetectionState != oldDetectionState)
                {
                    _logger?.Info(string.Format($"Idle state changed from {oldDetectionState} to {newDetectionState}"));

                    DetectionState = newDetectionState;
                    // The call is not awaited, so subscribers run outside the lock and CheckState
                    // returns before they finish.
                    RaiseStateChangeEventAsync(newDetectionState, oldDetectionState);
                }
            }
        }

        [SuppressMessage("Style", "IDE0068:Use recommended dispose pattern", Justification = "<Pending>")]
        private async void RaiseStateChangeEventAsync(UserIdleDetectionState newDetectionState, UserIdleDetectionState oldDetectionState)
        {
            // ConfigureAwait(false) lets the continuation resume on any thread rather than a
            // captured context.
            await _eventAggregator
                .GetEvent<UserIdleStateChangedEvent>()
                .PublishAsync(new UserIdleStateChangedEventArgs(newDetectionState, oldDetectionState))
                .ConfigureAwait(false);
        }

        [SuppressMessage("Style", "IDE0059:Unnecessary assignment of a value", Justification = "<Pending>")]
        private void OnTimer(object state)
        {
            // TryEnter skips this tick when another thread holds the lock, such as Start, a
            // session switch or a still-running callback, so callbacks don't queue up behind the
            // lock.
            if (Monitor.TryEnter(_locker))
            {
                try
                {
                    if (_isEnabled)
                    {
                        CheckState();
                    }
                }
                finally
                {
                    Monitor.Exit(_locker);
                }
            }
        }

        private void OnUserSessionSwitch(object sender, SessionSwitchEventArgs eventArgs)
        {
            lock (_locker)
            {
                // Logon or unlock marks the session active, and logoff or lock marks it inactive.
                // Other reasons, such as remote connect or disconnect, leave the flag as it was
                // but still trigger a re-check below.
                switch (eventArgs.Reason)
                {
                    case SessionSwitchReason.SessionLogon:
                    case SessionSwitchReason.SessionUnlock:
                    {
                        // Session is now active.
                        _isWindowsSessionActive = true;
                        break;
                    }

                    case SessionSwitchReason.SessionLogoff:
                    case SessionSwitchReason.SessionLock:
                    {
                        // Session is now idle.
                        _isWindowsSessionActive = false;
                        break;
                    }

                    default:
                    {
                        break;
                    }
                }

                // Check new state.
                if (_isEnabled)
                {
                    // Re-checks at once so a lock shows up as Idle without waiting for the next
                    // timer tick.
                    CheckState();
                }
            }
        }
        #endregion

        #region Private Variables
        private bool _isEnabled;
        private bool _isWindowsSessionActive;
        #endregion
    }
}
