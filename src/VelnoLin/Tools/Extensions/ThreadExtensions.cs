/*
 * Runs a delegate while holding the monitor of a given object, and keeps a shared list recording
 * which thread asked to lock which object. Each call adds a LockInfo under a lock on that list,
 * enters the object's monitor, runs the delegate, then removes its record and exits the monitor in
 * a finally block. The Action overload wraps its delegate as a function returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VelnoLin.Tools.Extensions
{
    public static class LockExtensions
    {
        private static readonly List<LockInfo> _lockedObjects;
        /// <summary>
        /// Each read returns a new list, so enumerating it does not walk the internal list.
        /// </summary>
        public static IEnumerable<LockInfo> LockedObjects => _lockedObjects.ToList();
        static LockExtensions()
        {
            _lockedObjects = new List<LockInfo>();
        }

        public static TOut Lock<T, TOut>(this T instance, Func<TOut> delegateFunction) where T : class
        {
            if (instance == null)
                throw new Exception("LOCK::::: Lock object must not be null.");

            // The same instance is removed in finally, so re-entrant calls on one object each
            // remove only their own record.
            var lockInfo = new LockInfo(instance);
            try
            {
                lock (_lockedObjects)
                {
                    var foundLock = _lockedObjects.FirstOrDefault(info => info.LockInstance == instance && info.Thread != Thread.CurrentThread);
                    _lockedObjects.Add(lockInfo);
                }

                // The record is added before this call, so a thread still waiting here already
                // appears in LockedObjects.
                Monitor.Enter(instance);

                return delegateFunction();
            }
            finally
            {
                lock (_lockedObjects)
                    _lockedObjects.Remove(lockInfo);

                Monitor.Exit(instance);
            }
        }

        public static void Lock<T>(this T instance, Action delegateFunction) where T : class
        {
            instance.Lock<T, object>(() =>
            {
                delegateFunction();
                return null;
            });
        }

        private static string CreateLockMessage(object instance, object actionName) => string.Format("{3} (Thread: {0}, LockObject: {1}[{2}])", Thread.CurrentThread.ManagedThreadId, instance.GetType().Name, instance.GetHashCode(), actionName);
    }

    public class LockInfo
    {
        private Thread _thread;
        private object _lockInstance;

        public Thread Thread
        {
            get => _thread;
            private set
            {
                _thread = value;
            }
        }

        public object LockInstance
        {
            get => _lockInstance;
            private set
            {
                _lockInstance = value;
            }
        }

        internal LockInfo(object lockInstance)
        {
            Thread = Thread.CurrentThread;
            LockInstance = lockInstance;
        }
    }
}
