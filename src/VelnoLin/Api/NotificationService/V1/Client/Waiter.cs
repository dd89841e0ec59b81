/*
 * Blocks the calling thread for up to the wait time, polling a stop flag every check interval so
 * that a Stop call can end the wait early.
 */
using System;
using System.Threading;

namespace VelnoLin.Api.NotificationService.V1.Client
{
    class Waiter
    {
        private readonly TimeSpan _waitTime;
        private readonly TimeSpan _checkTime;
        private bool _isStopped;
        private DateTime _lastEntryTime;

        public Waiter(TimeSpan waitTime, TimeSpan checkTime)
        {
            // For example, a 10 s wait with a 1 s check sleeps about ten times.
            if ((checkTime > waitTime))
                throw new Exception("CheckTime must not be greater than wait time.");

            _waitTime = waitTime;
            _checkTime = checkTime;
        }

        public void Wait()
        {
            _lastEntryTime = DateTime.Now;

            while ((DateTime.Now - _lastEntryTime) < _waitTime)
            {
                // Stop never clears the flag, so each later Wait returns on its first pass.
                if (_isStopped)
                    return;

                Thread.Sleep(_checkTime);
            }
        }

        public void Stop()
        {
            _isStopped = true;
        }
    }
}
