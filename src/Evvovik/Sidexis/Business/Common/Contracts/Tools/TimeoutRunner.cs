using System;
using System.Threading;

namespace Evvovik.Sidexis.Business.Common.Contracts.Tools
{
    /// <summary>
    /// Coalesces bursts of requests into one call of the callback: each Run waits for the timeout
    /// to pass without a further Run, but a pending call is not put off longer than the maximum
    /// delay after the first request of the burst (a negative maximum delay sets no limit). Run
    /// with updateImmediately calls back at once. The callback runs on a thread-pool thread.
    /// </summary>
    public class TimeoutRunner
    {
        private readonly Action _callback;
        private readonly int _timeout;
        private readonly int _maxDelay;
        private readonly object _sync = new object();
        private readonly Timer _timer;
        private DateTime? _firstPendingRequest;

        public TimeoutRunner(Action callback, int timeout, int maxDelay)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            _callback = callback;
            _timeout = timeout;
            _maxDelay = maxDelay;
            _timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Run(bool updateImmediately)
        {
            lock (_sync)
            {
                var now = DateTime.UtcNow;
                if (_firstPendingRequest == null)
                {
                    _firstPendingRequest = now;
                }

                var dueTime = updateImmediately ? 0 : _timeout;
                if (_maxDelay >= 0)
                {
                    var left = _maxDelay - (int)(now - _firstPendingRequest.Value).TotalMilliseconds;
                    dueTime = Math.Max(0, Math.Min(dueTime, left));
                }
                _timer.Change(dueTime, Timeout.Infinite);
            }
        }

        private void OnTimer(object state)
        {
            lock (_sync)
            {
                _firstPendingRequest = null;
            }
            _callback();
        }
    }
}
