using System;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Calls a callback every full <see cref="TimeBoundary"/> applying on a default <see cref="TimeSpan"/> offset.
    /// </summary>
    public class IntervalScheduler
    {
        private readonly TimeBoundary _timeBoundary;
        private readonly System.Threading.Timer _timer;

        /// <param name="timeBoundary">The interval, on whose full boundaries the callback runs.</param>
        /// <param name="callback">Called on a pool thread; nothing runs before <see cref="Start"/>.</param>
        public IntervalScheduler(TimeBoundary timeBoundary, Action callback)
        {
            _timeBoundary = timeBoundary;
            _timer = new System.Threading.Timer(_ => callback(), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <param name="initialWait">Delays the first callback by the time given in this parameter. Extends the first occurrence of the next full interval.</param>
        public void Start(TimeSpan initialWait)
        {
            // Adding initialWait before rounding skips any boundary that falls inside the wait.
            // For example, at 10:15:30 with EveryMinute and 45 seconds, the target is 10:16:15, so
            // the first call comes at 10:17:00, 90 seconds later.
            var waitTime = initialWait + IntervalScheduler.TimeSpanTillNextFullInterval(_timeBoundary, DateTime.Now.TimeOfDay + initialWait);
            var interval = IntervalScheduler.ToTimeSpan(_timeBoundary);

            // The first call lands on a boundary, and later calls repeat at the fixed interval, so
            // drift from the clock is not corrected.
            _timer.Change(waitTime, interval);
        }

        public void Stop() => _timer.Change(Timeout.Infinite, Timeout.Infinite);

        private static TimeSpan ToTimeSpan(TimeBoundary timeBoundary)
        {
            switch (timeBoundary)
            {
                case TimeBoundary.EveryHour: return TimeSpan.FromHours(1);
                case TimeBoundary.EveryMinute: return TimeSpan.FromMinutes(1);
                case TimeBoundary.EverySecond: return TimeSpan.FromSeconds(1);
                default: throw new ArgumentOutOfRangeException(nameof(timeBoundary));
            }
        }

        private static TimeSpan TimeSpanTillNextFullInterval(TimeBoundary timeBoundary, TimeSpan givenInterval)
        {
            // Only whole seconds count for hours and minutes, so the wait can overshoot the
            // boundary by up to one second.
            var seconds = Math.Floor(givenInterval.TotalSeconds);

            switch (timeBoundary)
            {
                case TimeBoundary.EveryHour: return TimeSpan.FromSeconds(RemaininingDistance(baseValue: seconds, interval: 3600));
                case TimeBoundary.EveryMinute: return TimeSpan.FromSeconds(RemaininingDistance(baseValue: seconds, interval: 60));
                case TimeBoundary.EverySecond:
                    var millisecondsPerSecond = 1000;
                    var milliseconds = Math.Floor(givenInterval.TotalMilliseconds);
                    return TimeSpan.FromMilliseconds(RemaininingDistance(baseValue: milliseconds, interval: millisecondsPerSecond));
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Exactly on a boundary this returns the full interval, never zero. For example, 3600
        /// seconds with 3600 gives 3600, and 3599 gives 1.
        /// </summary>
        private static int RemaininingDistance(double baseValue, int interval) => interval - (int)(baseValue % interval);
    }
}
