/*
 * Serializes work per key. Callers for the same key take turns, while different keys never block
 * each other. Each key maps to a pooled entry that holds a one-slot SemaphoreSlim and a reference
 * count. Every acquire path first takes the entry through AllocLockEntry, which raises the count,
 * and then waits on its semaphore. If the wait fails, times out or throws, FreeLockEntry gives the
 * reference back. A successful wait wraps the entry in an AsyncLockHandle, and the entry's Release
 * later goes to ReleaseLockEntry. All dictionary and count changes happen under a lock on _locks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    public class AsyncKeyLock<TKey> : IDisposable
    {
        /// <summary>
        /// Holds an entry for a key only while at least one caller holds or waits for that key. It
        /// doubles as the monitor object for every entry change.
        /// </summary>
        private readonly Dictionary<TKey, LockEntry> _locks;

        public AsyncKeyLock()
        {
            _locks = new Dictionary<TKey, LockEntry>();
        }

        /// <summary>
        /// Monitor.Enter with the ref flag lets the finally block exit only if the monitor was
        /// actually taken. It disposes every entry's semaphore and empties the map in one locked
        /// step.
        /// </summary>
        public void Dispose()
        {
            var locks = _locks;
            bool found = false;
            try
            {
                Monitor.Enter(locks, ref found);
                foreach (var l in _locks.Values)
                    l.Dispose();
                _locks.Clear();
            }
            finally
            {
                if (found)
                    Monitor.Exit(locks);
            }
        }

        /// <summary>
        /// Waits with a zero timeout, so it returns at once: a handle if the key was free,
        /// otherwise null. The reference counted by AllocLockEntry is given back on failure, so a
        /// missed try leaves no entry behind.
        /// </summary>
        public AsyncLockHandle TryEnter(TKey key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Take an entry from the pool
            var entry = AllocLockEntry(key);

            // Try to acquire the lock
            try
            {
                if (!entry.Semaphore.Wait(TimeSpan.Zero))
                {
                    // If we couldn't acquire it, free the lock entry
                    FreeLockEntry(entry);
                    return null;
                }
            }
            catch
            {
                // Free on exception
                FreeLockEntry(entry);
                throw;
            }

            // All done
            return new AsyncLockHandle(entry);
        }

        /// <summary>
        /// Blocks the calling thread until the key is free. If cancellation throws, the catch
        /// returns the reference before rethrowing.
        /// </summary>
        public AsyncLockHandle Wait(TKey key, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Take an entry from the pool
            var entry = AllocLockEntry(key);


            // Try to acquire the lock
            try
            {
                entry.Semaphore.Wait(cancellationToken);
            }
            catch
            {
                //Free on exception
                FreeLockEntry(entry);
                throw;
            }

            // All done
            return new AsyncLockHandle(entry);
        }

        /// <summary>
        /// Unlike TryEnter, a timed-out wait throws TimeoutException instead of returning null.
        /// Because that throw happens inside the try, the same catch frees the entry for timeout
        /// and cancellation alike.
        /// </summary>
        public AsyncLockHandle Wait(TKey key, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Take an entry from the pool
            var entry = AllocLockEntry(key);


            // Try to acquire the lock
            try
            {
                if (!entry.Semaphore.Wait(timeout, cancellationToken))
                    // If we couldn't acquire it, free the lock entry
                    throw new TimeoutException();
            }
            catch
            {
                // Free on exception
                FreeLockEntry(entry);
                throw;
            }

            // All done
            return new AsyncLockHandle(entry);
        }

        /// <summary>
        /// ConfigureAwait(false) lets the continuation that builds the handle run without returning
        /// to the caller's context.
        /// </summary>
        public async Task<AsyncLockHandle> WaitAsync(TKey key, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Take an entry from the pool
            var entry = AllocLockEntry(key);


            // Try to acquire the lock
            try
            {
                await entry.Semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                //Free on exception
                FreeLockEntry(entry);
                throw;
            }

            // All done
            return new AsyncLockHandle(entry);
        }

        /// <summary>
        /// Asynchronous form of the timed Wait, with the same rule: a false result from WaitAsync
        /// becomes a TimeoutException, and the catch releases the reference.
        /// </summary>
        public async Task<AsyncLockHandle> WaitAsync(TKey key, TimeSpan timeout, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Take an entry from the pool
            var entry = AllocLockEntry(key);


            // Try to acquire the lock
            try
            {
                if (!await entry.Semaphore.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
                    // If we couldn't acquire it, free the lock entry
                    throw new TimeoutException();
            }
            catch
            {
                // Free on exception
                FreeLockEntry(entry);
                throw;
            }

            // All done
            return new AsyncLockHandle(entry);
        }

        /// <summary>
        /// The count covers waiters as well as the holder. Example: A acquires key k, so a new
        /// entry has count 1; B then waits on k, so the count is 2 and B blocks on the same
        /// semaphore.
        /// </summary>
        private LockEntry AllocLockEntry(TKey key)
        {
            lock (_locks)
            {
                LockEntry entry;
                if (!_locks.TryGetValue(key, out entry))
                {
                    entry = new LockEntry(this, key);
                    _locks.Add(key, entry);
                }
                entry.ReferenceCount++;
                return entry;
            }
        }

        /// <summary>
        /// Releasing the semaphore and dropping the count in one locked step keeps AllocLockEntry
        /// from seeing the entry between the two. Monitor locks are reentrant, so the nested lock
        /// in FreeLockEntry does not deadlock.
        /// </summary>
        private void ReleaseLockEntry(LockEntry entry)
        {
            lock (_locks)
            {
                entry.Semaphore.Release();
                FreeLockEntry(entry);
            }
        }

        /// <summary>
        /// Continuing the example: when A releases, the count drops to 1 and B wakes. When B
        /// releases, the count reaches 0, so the entry is removed and its semaphore disposed. A
        /// later call for k then creates a fresh entry.
        /// </summary>
        private void FreeLockEntry(LockEntry entry)
        {
            lock (_locks)
            {
                entry.ReferenceCount--;
                if (entry.ReferenceCount == 0)
                {
                    _locks.Remove(entry.Key);
                    entry.Dispose();
                }
            }
        }

        /// <summary>
        /// The semaphore starts with one slot, so at most one caller per key holds it at a time.
        /// </summary>
        private class LockEntry : IAsyncLockHandleSource, IDisposable
        {
            private readonly AsyncKeyLock<TKey> _owner;
            private int _referenceCount;
            private readonly SemaphoreSlim _semaphore;
            private readonly TKey _key;

            /// <summary>
            /// Only read or changed by the owner while it holds the lock on _locks.
            /// </summary>
            public int ReferenceCount { get => _referenceCount; set => _referenceCount = value; }

            public SemaphoreSlim Semaphore => _semaphore;

            public TKey Key => _key;

            public LockEntry(AsyncKeyLock<TKey> owner, TKey key)
            {
                _owner = owner;
                _key = key;
                _semaphore = new SemaphoreSlim(1);
            }

            public void Dispose()
            {
                Semaphore.Dispose();
            }

            /// <summary>
            /// Sends the release back to the owner, so the semaphore release and the count
            /// decrement happen under the owner's lock.
            /// </summary>
            void IAsyncLockHandleSource.Release()
            {
                _owner.ReleaseLockEntry(this);
            }
        }
    }
}
