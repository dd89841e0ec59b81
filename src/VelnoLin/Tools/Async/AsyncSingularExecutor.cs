using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// Used to synchronously manage executing only 1 async task at a given time per instance. Starting a new task will automatically cancel any previously executing task.
    /// </summary>
    public class AsyncSingularExecutor : IDisposable
    {
        private readonly SingularCancellationTokenSource _singularCts;
        private readonly ManualResetEvent _completedWaitHandle;
        private readonly AsyncLocal<Guid?> _context;
        private bool _isDisposed;
        private Guid? _actionGuid;

        /// <summary>
        /// Initializes a new instance of <see cref="AsyncSingularExecutor"/>.
        /// </summary>
        public AsyncSingularExecutor()
        {
            _singularCts = new SingularCancellationTokenSource();
            // Starts signalled, so Wait and WaitAsync return at once when nothing has run yet.
            _completedWaitHandle = new ManualResetEvent(true);
            _context = new AsyncLocal<Guid?>();
        }

        /// <summary>
        /// Gets a value indicating whether the executor is currently executing.
        /// </summary>
        public bool IsExecuting => _actionGuid.HasValue;

        /// <summary>
        /// Gets a value indicating whether the caller is currently executing a task in the given executor.
        /// </summary>
        public bool IsInContext
        {
            get
            {
                // With no action running, every caller is outside the context, even one whose
                // async flow still holds an old guid.
                if (!_actionGuid.HasValue)
                    return false;

                // AsyncLocal values flow down into awaited calls but not back up to the caller, so
                // this is true only inside the code started by the current action, and only while
                // that action runs.
                return _context.Value == _actionGuid;
            }
        }

        /// <summary>
        /// Executes an action while blocking new concurrent executions. Cancels any previously executing task.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="cancellationToken">External cancellationToken.</param>
        /// <returns>A task which completes when the action is complete, or is cancelled.</returns>
        public virtual async Task ExecuteAsync(Func<CancellationToken, Task> action, CancellationToken cancellationToken = default)
        {
            if (action is null)
                throw new ArgumentNullException(nameof(action));

            CancellationTokenSource allocatedCts;
            CancellationToken combinedToken;
            try
            {
                // The action's token comes from this allocation; Cancel and Dispose both act
                // through the same shared source.
                allocatedCts = await _singularCts.AllocateAsync().ConfigureAwait(false);
                combinedToken = allocatedCts.Token;
                // The handle is reset only after the allocation succeeds, so a call that fails
                // because the executor is disposed leaves waiters unblocked.
                _completedWaitHandle.Reset();
            }
            catch (ObjectDisposedException e)
            {
                // A disposed executor shows up to callers as a cancellation, matching what an
                // action that is cancelled mid-run reports.
                throw new OperationCanceledException("Object was already disposed", e);
            }

            try
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A linked source is made only when the caller's token can be cancelled;
                    // otherwise the allocated token is used as is, and nothing needs disposing.
                    using (var combinedCts = cancellationToken.CanBeCanceled
                        ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, combinedToken)
                        : null)
                    {
                        var cts = combinedCts?.Token ?? combinedToken;

                        // A cancel that arrives while the action is being allocated is seen here,
                        // before the action runs and before the guid is set.
                        cts.ThrowIfCancellationRequested();

                        // Reset OR create new guid
                        _actionGuid = Guid.NewGuid();

                        // Flow the instance guid to any enclosed CallContext and this instance's CancelAndWaitAsync
                        _context.Value = _actionGuid;

                        // watch out for reentrancy
                        var task = action(cts);
                        await task.ConfigureAwait(false);
                    }
                }
                catch (ObjectDisposedException e)
                {
                    // if _isDisposed == true, the executor was properly disposed, normal execution
                    // if _isDisposed == false, there is an disposed object but not by the executor, an external API is failing
                    if (!_isDisposed)
                        throw;

                    // Only an ObjectDisposedException raised after this executor was disposed
                    // becomes a cancellation; any other one is rethrown unchanged.
                    throw new OperationCanceledException("Object was already disposed", e);
                }
            }
            finally
            {
                // Cleared before the wait handle is set, so a caller released by Wait or WaitAsync
                // sees IsExecuting as false.
                _actionGuid = null;
                _context.Value = null;
                try
                {
                    // The allocated source is disposed here rather than in a using block, so it
                    // stays alive until the action has finished and the guid is cleared.
                    allocatedCts.Dispose();
                    _completedWaitHandle.Set();
                }
                catch (ObjectDisposedException e)
                {
                    // Dispose can run between the start of the action and this point; the wait
                    // handle is then already disposed, and the caller sees a cancellation instead.
                    throw new OperationCanceledException("Object was disposed in between", e);
                }
            }
        }

        /// <summary>
        /// Executes an action while blocking new concurrent executions. Cancels any previously executing task.
        /// </summary>
        /// <typeparam name="TResult">The result returned from the action.</typeparam>
        /// <param name="action">The action to execute.</param>
        /// <param name="cancellationToken">External cancellationToken.</param>
        /// <returns>A task which that will contain the result, and complete when the action is complete, or is cancelled.</returns>
        public async virtual Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, Task<TResult>> action, CancellationToken cancellationToken = default)
        {
            if (action is null)
                throw new ArgumentNullException(nameof(action));

            CancellationTokenSource allocatedCts;
            CancellationToken combinedToken;
            try
            {
                // Same steps as the non-generic overload; the result is passed through unchanged.
                allocatedCts = await _singularCts.AllocateAsync().ConfigureAwait(false);
                combinedToken = allocatedCts.Token;
                _completedWaitHandle.Reset();
            }
            catch (ObjectDisposedException e)
            {
                throw new OperationCanceledException("Object was already disposed", e);
            }

            try
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    using (var combinedCts = cancellationToken.CanBeCanceled
                        ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, combinedToken)
                        : null)
                    {
                        var cts = combinedCts?.Token ?? combinedToken;

                        cts.ThrowIfCancellationRequested();

                        // Reset OR create new guid
                        _actionGuid = Guid.NewGuid();

                        // Flow the instance guid to any enclosed CallContext and this instance's CancelAndWaitAsync
                        _context.Value = _actionGuid;

                        // watch out for reentrancy
                        var task = action(cts);
                        return await task.ConfigureAwait(false);
                    }
                }
                catch (ObjectDisposedException e)
                {
                    // if _isDisposed == true, the executor was properly disposed, normal execution
                    // if _isDisposed == false, there is an disposed object but not by the executor, an external API is failing
                    if (!_isDisposed)
                        throw;

                    // Only an ObjectDisposedException raised after this executor was disposed
                    // becomes a cancellation; any other one is rethrown unchanged.
                    throw new OperationCanceledException("Object was already disposed", e);
                }
            }
            finally
            {
                _actionGuid = null;
                _context.Value = null;
                try
                {
                    // The allocated source is disposed here rather than in a using block, so it
                    // stays alive until the action has finished and the guid is cleared.
                    allocatedCts.Dispose();
                    _completedWaitHandle.Set();
                }
                catch (ObjectDisposedException e)
                {
                    throw new OperationCanceledException("Object was disposed in between", e);
                }
            }
        }

        /// <summary>
        /// Cancel any executing task, and return the awaiting task.
        /// </summary>
        /// <remarks>Can be used in conjunction with the returned task from <see cref="ExecuteAsync(Func{CancellationToken, Task})"/> to obtain the new task.</remarks>
        /// <returns>The awaiting task.</returns>
        public virtual Task CancelAndWaitAsync()
        {
            // Cancels first and then waits, so the returned task finishes once the cancelled
            // action has run its finally block.
            _singularCts.CancelAll();
            return WaitAsync();
        }

        /// <summary>
        /// Cancel any executing task, and return the task awaiting both the new cancellation token, and the wait handle.
        /// </summary>
        /// <remarks>Can be used in conjunction with the returned task from <see cref="ExecuteAsync(Func{CancellationToken, Task})"/> to obtain the new task.</remarks>
        /// <returns>The task awaiting both the new cancellation token, and the wait handle.</returns>
        public virtual async Task<IDisposable> CancelAndBlockAsync()
        {
            // The allocated source is handed back as the IDisposable, so its owner must dispose
            // it.
            return await _singularCts.AllocateAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Cancel any executing task.
        /// </summary>
        public virtual void Cancel()
        {
            _singularCts.CancelAll();
        }

        /// <summary>
        /// Synchronously waits until the action is complete.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait, or <see cref="Timeout.Infinite"/> (-1) to wait indefinitely. An optional associated <see cref="TimeSpan"/>.</param>
        /// <returns>True if the action completed before timeout, otherwise false.</returns>
        public virtual async Task<bool> WaitAsync(int timeout = Timeout.Infinite)
        {
            try
            {
                // After Dispose, waiting on the handle throws ObjectDisposedException, which is
                // reported here as false rather than rethrown.
                return await _completedWaitHandle.GetWaitTask(timeout).ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Synchronously waits until the current action is complete.
        /// </summary>
        /// <param name="timeout">The number of milliseconds to wait, or <see cref="Timeout.Infinite"/> (-1) to wait indefinitely. An optional associated <see cref="TimeSpan"/>.</param>
        /// <returns>True if the action completed before timeout, otherwise false.</returns>
        public virtual bool Wait(int timeout = Timeout.Infinite)
        {
            try
            {
                // Timeout is in milliseconds; -1 waits with no limit. This blocks the calling
                // thread.
                return _completedWaitHandle.WaitOne(timeout);
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

#pragma warning disable CS1574 // XML comment has cref attribute that could not be resolved
        /// <summary>
        /// Dispose the executor object and cancel any executions. This will cause <see cref="OperationCanceledException"/> to be thrown to any waiting tasks.
        /// </summary>
        /// <seealso cref="ExecuteAsync(Func{CancellationToken, Task}, CancellationToken)"/>
        /// <seealso cref="ExecuteAsync{TResult}(Func{CancellationToken, Task{TResult}}, CancellationToken)"/>
        /// <seealso cref="WaitAsync(int)"/>
        /// <seealso cref="Wait(int)"/>
        public virtual void Dispose()
        {
            // Repeated calls do nothing.
            if (_isDisposed)
                return;

            // Cancels before the flag is set and before anything is disposed, so a running action
            // is asked to stop while the shared source is still usable.
            Cancel();
            // Set before the source and the handle are disposed, so any ObjectDisposedException
            // they cause in a running action is already turned into a cancellation.
            _isDisposed = true;
            _singularCts.Dispose();
            _completedWaitHandle.Dispose();
        }
#pragma warning restore CS1574 // XML comment has cref attribute that could not be resolved
    }
}
