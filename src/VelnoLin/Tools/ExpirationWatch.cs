/*
 * Tracks a fixed time budget against a Stopwatch. The watch is created stopped: construct then
 * call Start, or use StartNew. Remaining and the expiry checks are computed from Elapsed on each
 * read, so Reset or Restart changes them at once.
 */
using System;
using System.Diagnostics;

namespace VelnoLin.Tools
{
    public class ExpirationWatch
    {
        private readonly Stopwatch _stopwatch;
        private readonly TimeSpan _expiration;

        public ExpirationWatch(TimeSpan expirationTimespan)
        {
            _expiration = expirationTimespan;
            _stopwatch = new Stopwatch();
        }

        public static ExpirationWatch StartNew(TimeSpan expirationTimespan)
        {
            var newWatch = new ExpirationWatch(expirationTimespan);
            newWatch.Start();

            return newWatch;
        }

        public void Start()
        {
            _stopwatch.Start();
        }

        /// <summary>
        /// Stops the watch and zeroes Elapsed, so Remaining returns the full expiration until Start
        /// is called again.
        /// </summary>
        public void Reset()
        {
            _stopwatch.Reset();
        }

        public void Restart()
        {
            _stopwatch.Restart();
        }

        /// <summary>
        /// True when no more than timespan is left. For example, with a 10 s expiration and 7 s
        /// elapsed, Remaining is 3 s, so IsExpiredIn(5 s) is true.
        /// </summary>
        public bool IsExpiredIn(TimeSpan timespan)
        {
            return Remaining <= timespan;
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public TimeSpan Remaining
        {
            get
            {
                var remaining = _expiration - Elapsed;

                // Clamped so that an overrun reports zero rather than a negative span.
                return remaining >= TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }
        }

        public bool IsExpired => Elapsed >= _expiration;
    }
}
