/*
 * Hands out cancellation token sources to one holder at a time. Each allocation cancels the
 * current source, then waits on a one-slot semaphore that the previous holder frees by disposing
 * its source. Allocation, cancellation and release all run under one shared lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    public class SingularCancellationTokenSource : IDisposable
    {
        private bool _isDisposed;
        private object _locker;

        private readonly SemaphoreSlim _semaphore;
        /// <summary>
        /// The most recently allocated source. It is cleared when that source is disposed, and
        /// CancelAll cancels only this one.
        /// </summary>
        private InternalCancellationTokenSource _cts;

        public SingularCancellationTokenSource()
        {
            _locker = new(); 
            _semaphore = new(1);
        }

        public Task<CancellationTokenSource> AllocateAsync()
        {
            lock (_locker)
            {
                if (_isDisposed)
                    throw new ObjectDisposedException(nameof(SingularCancellationTokenSource));
                // Cancelling the previous source tells its holder to stop and dispose it, which
                // frees the semaphore for the wait below. For example, A holds the slot and B is
                // waiting: C cancels B, whose wait throws and disposes B, then C waits for A.
                CancelAll();
                _cts = new(this);
                // The wait starts under the lock, so a free semaphore is taken before another
                // allocation can cancel this source.
                return AcquireSemaphoreAsync(_cts);
            }
        }

        private async Task<CancellationTokenSource> AcquireSemaphoreAsync(InternalCancellationTokenSource cts)
        {
            try
            {
                try
                {
                    await _semaphore.WaitAsync(cts.Token).ConfigureAwait(continueOnCapturedContext: false);
                    cts.OwnsSemaphore = true;
                }
                catch
                {
                    // A cancelled wait never held the slot, so disposing here releases nothing and
                    // only stops this source from being the current one.
                    cts.Dispose();
                    throw;
                }
            }
            catch (ArgumentNullException)
            {
                throw new ObjectDisposedException(nameof(SingularCancellationTokenSource));
            }

            return cts;
        }

        /// <summary>
        /// Cancels the current <see cref="CancellationTokenSource"/>.
        /// </summary>
        public void CancelAll()
        {
            lock (_locker)
                try
                {
                    _cts?.Cancel();
                }
                catch (ObjectDisposedException) { } // de facto
        }

        public void Dispose()
        {
            lock (_locker)
            {
                if (_isDisposed)
                    return;

                CancelAll();
                _semaphore?.Dispose();
                _cts?.Dispose();

                _isDisposed = true;
            }
        }

        private class InternalCancellationTokenSource : CancellationTokenSource
        {
            private object _owner;
            internal bool OwnsSemaphore { get; set; }

            public InternalCancellationTokenSource(SingularCancellationTokenSource owner) : base()
            {
                _owner = owner;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Monitor locks are reentrant, so this also works when the owner's Dispose
                    // disposes the current source while holding the lock.
                    lock (((SingularCancellationTokenSource)_owner)._locker)
                        try
                        {
                            if (((SingularCancellationTokenSource)_owner)._cts == this)
                                ((SingularCancellationTokenSource)_owner)._cts = null;

                            if (OwnsSemaphore)
                            {
                                ((SingularCancellationTokenSource)_owner)._semaphore?.Release();
                                OwnsSemaphore = false;
                            }
                        } catch(ObjectDisposedException) { } // de facto
                }

                base.Dispose(disposing);
            }
        }
    }
}
