/*
 * Debounces repeated requests. Trigger moves a shared deadline to now plus the throttle span. A
 * thread-pool loop started in the constructor polls every 100 ms and invokes the callback once
 * that deadline has passed. A burst of Trigger calls therefore yields one callback, roughly one
 * span after the last call. Dispose ends the loop at its next check.
 */
using System;
using System.Threading;

namespace Evvovik.Presentation.HomeScreen
{
    public class OrderRefreshThrottleHelper : IDisposable
    {
        #region Fields

        private readonly TimeSpan _throttleTimeSpan;
        private bool _isDisposed;
        /// <summary>
        /// MaxValue means nothing is pending. DateTime.Now is never greater than it, so the loop
        /// stays idle.
        /// </summary>
        private DateTime _raiseTime = DateTime.MaxValue;

        #endregion

        #region Constructors

        public OrderRefreshThrottleHelper(Action callback, TimeSpan throttleTimeSpan)
        {
            _throttleTimeSpan = throttleTimeSpan;
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    while (!_isDisposed)
                    {
                        if(DateTime.Now > _raiseTime)
                        {
                            lock (this)
                            {
                                // Cleared before the callback runs, so a Trigger arriving while it
                                // runs sets a new time and raises a further callback.
                                _raiseTime = DateTime.MaxValue;
                            }
                            // Runs on the pool thread, not on the thread that called Trigger.
                            callback.Invoke();
                        }

                        // Sets the polling granularity. Example: with a span of 500 ms, Triggers
                        // at t=0 and t=300 ms give one callback at about t=800–900 ms.
                        Thread.Sleep(100);
                    }
                });
        }
        #endregion

        #region Methods

        public void Trigger()
        {
            lock (this)
            {
                // Each call replaces the earlier deadline, so only the latest Trigger counts.
                _raiseTime = DateTime.Now + _throttleTimeSpan;
            }
        }

        public void Dispose()
        {
            // A callback that is already running still finishes.
            _isDisposed = true;
        }
        #endregion
    }
}
