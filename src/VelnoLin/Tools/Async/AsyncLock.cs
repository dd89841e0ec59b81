/*
 * Provides a mutual-exclusion lock usable from both synchronous and async code, built on a
 * semaphore with one slot. Every successful wait returns an AsyncLockHandle, and the slot is freed
 * only through the explicit Release implementation, which the handle calls once all of its spawned
 * copies are disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    public sealed class AsyncLock : IDisposable, IAsyncLockHandleSource
    {
        /// <summary>
        /// A count of zero means the single slot is taken; the value can change as soon as it is
        /// read.
        /// </summary>
        public bool IsLocked => _mutex.CurrentCount == 0;
        private readonly SemaphoreSlim _mutex;
        public AsyncLock()
        {
            _mutex = new SemaphoreSlim(1);
        }

        public AsyncLockHandle Wait()
        {
            _mutex.Wait();
            return new AsyncLockHandle(this);
        }

        public void Dispose()
        {
            _mutex.Dispose();
        }

        public AsyncLockHandle Wait(TimeSpan timeout)
        {
            // The semaphore reports expiry as false; turning that into an exception means callers
            // of the timeout overloads receive a held handle or nothing.
            if (!_mutex.Wait(timeout))
                throw new TimeoutException();

            return new AsyncLockHandle(this);
        }
        public async Task<AsyncLockHandle> WaitAsync(CancellationToken cancellationToken = default)
        {
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new AsyncLockHandle(this);
        }
        public async Task<AsyncLockHandle> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            if(!await _mutex.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
                throw new TimeoutException();

            return new AsyncLockHandle(this);
        }
        void IAsyncLockHandleSource.Release()
        {
            try
            {
                // Swallowing ObjectDisposedException lets a handle be disposed after the lock
                // itself was disposed, without throwing.
                _mutex?.Release();
            }
            catch (ObjectDisposedException)
            {
                
            }
        }
    }
}
