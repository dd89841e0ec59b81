/*
 * Blocks the caller for a set time while polling a stop flag at a fixed interval. The flag is
 * never reset, so after Stop every later Wait returns at its first check.
 */
using System;
using System.Threading;

namespace Evvovik.Api.AppServices.V2.Media
{
    internal class Waiter
    {
        private readonly TimeSpan _waitTime;
        private readonly TimeSpan _checkTime;
        private bool _isStopped;
        private DateTime _lastEntryTime;

        public Waiter(TimeSpan waitTime, TimeSpan checkTime)
        {
            // A check interval longer than the wait is rejected.
            if (checkTime > waitTime)
            {
                throw new Exception("CheckTime must not be greater than wait time.");
            }

            _waitTime = waitTime;
            _checkTime = checkTime;
        }

        public void Wait()
        {
            _lastEntryTime = DateTime.Now;

            while (DateTime.Now - _lastEntryTime < _waitTime)
            {
                if (_isStopped)
                {
                    return;
                }

                // The total wait can overshoot by up to one interval. With a 5 s wait and 2 s
                // checks, the sleeps start at 0, 2 and 4 s, and the call returns near 6 s.
                Thread.Sleep(_checkTime);
            }
        }

        public void Stop()
        {
            _isStopped = true;
        }
    }
}
