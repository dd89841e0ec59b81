/*
 * Lets one acquisition of an AsyncLock be shared by several handles through a common counter.
 * Spawned copies raise the count, each disposal lowers it, and the owner's Release runs when the
 * count reaches zero.
 */
using System;
using System.Linq;

namespace VelnoLin.Tools.Async
{
    public sealed class AsyncLockHandle : IDisposable
    {
        // The first handle of an acquisition; its count of 1 stands for this handle.
        internal AsyncLockHandle(IAsyncLockHandleSource owner)
        {
            _owner = owner;
            _referenceCounter = new ReferenceCounter { Count = 1 };
        }
        /// <summary>
        /// The copy shares the source's counter object, so callers must already have incremented
        /// the count for it.
        /// </summary>
        internal AsyncLockHandle(AsyncLockHandle source)
        {
            _owner = source._owner;
            _referenceCounter = source._referenceCounter;
        }
        private readonly IAsyncLockHandleSource _owner;
        private readonly ReferenceCounter _referenceCounter;
        public AsyncLockHandle TrySpawn()
        {
            // Locking on the shared counter serializes spawning and disposal across all handles of
            // the same acquisition.
            lock (_referenceCounter)
            {
                // A count of zero means the lock has already been released, so spawning must not
                // revive it.
                if (_referenceCounter.Count < 1)
                    return null;

                _referenceCounter.Count++;
                return new AsyncLockHandle(this);
            }
        }
        public AsyncLockHandle Spawn()
        {
            var result = TrySpawn();
            if (result == null)
                throw new InvalidOperationException("The lock was already released.");
            return result;
        }
        public void Dispose()
        {
            lock (_referenceCounter)
            {
                // Once the count is zero, further disposals return without calling Release a
                // second time.
                if (_referenceCounter.Count < 1)
                    return;

                _referenceCounter.Count--;
                // With an original handle plus one spawn, the count is 2; the first disposal
                // leaves 1, and the second reaches 0 and releases the lock.
                if (_referenceCounter.Count == 0)
                    _owner.Release();
            }
        }
        private sealed class ReferenceCounter
        {
            public int Count { get; set; } = 0;
        }
    }
}
