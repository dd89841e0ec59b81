/*
 * Keeps a polled snapshot of which resources the lock manager reports as locked, and raises
 * LocksUpdated when that snapshot changes. The constructor starts a thread-pool loop that queries
 * all locks every two seconds, sorts their resource guids and compares them with the previous
 * list. A query failure sets AllMediaLocked and raises the event. The next successful query clears
 * the flag and, because the flag was set, raises the event even if the list is unchanged. Dispose
 * only sets a flag that ends the loop at its next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Business.MediaManagement.Locking
{
    public class MediaLockPool : IDisposable
    {
        private const int REFRESH_CYCLE_MS = 2000;
        private readonly ILockManager _lockManager;
        private bool _isDisposed;
        private List<Guid> _lockedMedia = new List<Guid>();
        private WeakMulticastDelegate _locksUpdated = WeakMulticastDelegate.CombineUnique(null, new Action<object, EventArgs>((s, e) => { }));

        public event EventHandler LocksUpdated
        {
            add { _locksUpdated = WeakMulticastDelegate.CombineUnique(_locksUpdated, value); }
            remove { _locksUpdated = WeakMulticastDelegate.Remove(_locksUpdated, value); }
        }

        public MediaLockPool(ILockManager lockManager)
        {
            _lockManager = lockManager;
            // Startup background refresh thread
            ThreadPool.QueueUserWorkItem(o => RefreshLocks());
        }

        /// <summary>
        /// Sorted guids of locked media items.
        /// </summary>
        public IEnumerable<Guid> LockedMedia
        {
            // Returns the list reference itself. Each refresh assigns a new list rather than
            // changing the old one, so a caller holding an earlier result keeps seeing that
            // snapshot.
            get { return _lockedMedia; }   
        }

        public bool AllMediaLocked { get; private set; }

        public void Dispose()
        {
            // Does not wait for the loop to stop; it can run one more query and event after this
            // returns, up to a sleep cycle later.
            _isDisposed = true;
        }

        private void RefreshLocks()
        {
            while (!_isDisposed)
            {
                try
                {
                    // Get a sorted list of currently locked media items.
                    var current = _lockManager.GetLocks(LockQuery.All)
                        .Select(it => it.ResourceGuid)
                        .OrderBy(it => it)
                        .ToList();
                    // Has the list changed?
                    var changedLockedMedia = !current.SequenceEqual(_lockedMedia) || AllMediaLocked;
                    // Save the new list of currently locked media items.
                    AllMediaLocked = false;
                    // Replaced only after the comparison above. For example, going from [a, b] to
                    // [a, b] with AllMediaLocked false raises nothing, while [a] to [a, c] raises
                    // once.
                    _lockedMedia = current;
                    // Raise events.
                    if (changedLockedMedia) OnLocksUpdated();
                }
                catch (Exception ex)
                {
                    // Every failing cycle sets this and raises the event again, so repeated
                    // failures notify subscribers every 2000 ms.
                    AllMediaLocked = true;
                    OnLocksUpdated();
                    Console.WriteLine(ex);
                }

                // The sleep also follows a failure, so failed queries are retried at the same rate
                // as successful ones.
                Thread.Sleep(REFRESH_CYCLE_MS);
            }
        }

        private void OnLocksUpdated()
        {
            if (_locksUpdated != null) _locksUpdated.InvokeSafe(this, EventArgs.Empty);
        }
    }
}
