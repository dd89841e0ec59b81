using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async;

/// <summary>
/// This class can manage the synchronous execution of methods across the application. Using this class is thread safe.
/// </summary>
public class AsyncDelayedSingularExecutor : IDisposable
{
    private SingularCancellationTokenSource _singularCts = new SingularCancellationTokenSource();
    private readonly AsyncLocal<Guid?> _context = new AsyncLocal<Guid?>();
    private Guid? _actionGuid;
    private DateTime? _lastExecution;
    private bool _isDisposed;
    private readonly ManualResetEvent _completedWaitHandle = new ManualResetEvent(true);

    /// <summary>Gets the elapsed time since the last call to <see cref="ExecuteAsync(Func{CancellationToken, Task},int,CancellationToken)"/> or <see cref="ExecuteAsync{TResult}(Func{CancellationToken, Task{TResult}},int,CancellationToken)"/>.</summary>
    public TimeSpan Elapsed
    {
        get
        {
            // The lock is taken on the source captured here rather than on the field, so the
            // reader and the writers in ExecuteAsync all lock the same object.
            var tempCts = _singularCts;

            lock (tempCts)
            {
                // TimeSpan.MaxValue means no run was ever requested. The time is stamped when
                // ExecuteAsync is called, before its delay, and it uses local DateTime.Now.
                return _lastExecution is null
                    ? TimeSpan.MaxValue
                    : DateTime.Now - _lastExecution.Value;
            }
        }
    }

    /// <summary>
    /// Indicates whether a method is currently executing.
    /// </summary>
    public bool IsExecuting => _actionGuid is not null;

    /// <summary>
    /// Indicates whether a method is currently scheduled and waiting for its delay to pass.
    /// </summary>
    public bool IsWaiting
    {
        get
        {
            var actionGuid = _actionGuid;

            if (actionGuid is null)
                return false;

            // Guid.Empty marks a job that is scheduled but still in its delay. A running job
            // carries a fresh non-empty Guid, so IsExecuting is true in both phases and IsWaiting
            // only in the first.
            if (actionGuid is Guid gu && gu == Guid.Empty)
                return true;

            return false;
        }
    }

    /// <summary>Gets whether the current execution is within the current executor.</summary>
    public bool IsInContext
    {
        get
        {
            if (_actionGuid is null)
                return false;

            // _context is an AsyncLocal. Code called from inside the action, including child tasks
            // it starts, sees the Guid set just before the action. Unrelated flows see null or
            // another value.
            var context = _context.Value;
            var actionGuid = _actionGuid;

            if (context is null != actionGuid is null)
                return false;

            if (context is null)
                return true;

            return context.GetValueOrDefault() == actionGuid.GetValueOrDefault();
        }
    }

    /// <inheritdoc cref="ExecuteAsync(Func{CancellationToken,Task},int,CancellationToken)"/>
    public virtual Task ExecuteAsync(Func<CancellationToken, Task> action, CancellationToken cancellationToken = default) =>
        ExecuteAsync(action, 0, cancellationToken);

    /// <inheritdoc cref="ExecuteAsync{TResult}(Func{CancellationToken,Task{TResult}},int,CancellationToken)"/>
    public virtual Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, Task<TResult>> action, CancellationToken cancellationToken = default) =>
        this.ExecuteAsync(action, 0, cancellationToken);

    /// <summary>
    /// Creates an alias for an action so that it is shared across the application.
    /// </summary>
    /// <remarks>
    /// Warning: If the task creating the alias is cancelled through the supplied cancellation token, the action creating the alias will be cancelled whether it is done or not.
    /// </remarks>
    /// <param name="action">The action you want to call.</param>
    /// <param name="delay">The amount of time before executing the action.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Returns the created or executed action as a task.</returns>
    /// <exception cref="ArgumentNullException">If your action is null.</exception>
    public virtual async Task ExecuteAsync(Func<CancellationToken, Task> action, int delay, CancellationToken cancellationToken = default)
    {
        if (action is null)
            throw new ArgumentNullException(paramName: nameof(action));

        // The lock guards only the timestamp. Slot exclusivity comes from AllocateAsync below.
        SingularCancellationTokenSource tempCts = _singularCts;

        lock (tempCts)
            _lastExecution = DateTime.Now;

        // Wait for any previous tasks to clean up before continuing.
        CancellationTokenSource singularCts;
        CancellationToken singularToken;
        try
        {
            // Completes only when no earlier allocation still holds the slot. The returned source
            // is disposed in the finally block to hand the slot on.
            singularCts = await _singularCts.AllocateAsync().ConfigureAwait(false);
            singularToken = singularCts.Token;
            _completedWaitHandle.Reset(); // Mark the executor as busy for waiting callers.
        }
        catch (ObjectDisposedException e)
        {
            // Disposal of the executor reaches callers as a cancellation, not as an
            // ObjectDisposedException.
            throw new OperationCanceledException(message: "Object was already disposed", innerException: e);
        }

        try
        {
            singularToken.ThrowIfCancellationRequested();
            cancellationToken.ThrowIfCancellationRequested(); // We might need to cancel here after cleanup from our previous invocation.

            // A linked source is created only when the caller's token can actually cancel.
            // Otherwise the executor's own token is used directly, and nothing extra needs
            // disposing.
            using (var cts = cancellationToken.CanBeCanceled
                ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, singularToken)
                : null)
            {
                var token = cts?.Token ?? singularToken;

                // Indicate that an action is scheduled
                _actionGuid = Guid.Empty;

                if (delay > 0)
                    await Task.Delay(delay, token).ConfigureAwait(false);

                // Needed because Task.Delay is skipped when delay is zero or negative.
                // Cancellation that arrived during allocation is still caught here, before the
                // action starts.
                token.ThrowIfCancellationRequested();

                // Control execution context
                _actionGuid = Guid.NewGuid();
                // This value is set inside this async method. The caller's flow does not see it
                // after the await returns, only the action's flow does.
                _context.Value = _actionGuid;

                await action(token).ConfigureAwait(false);
            }
        }
        catch (ObjectDisposedException e)
        {
            // Only ObjectDisposedException caused by disposing this executor is rewritten as
            // cancellation. The same exception thrown by the action itself propagates unchanged.
            if (_isDisposed)
                throw new OperationCanceledException("Object was already disposed", e);

            throw;
        }
        finally
        {
            // AFTER process is complete, either by cancellation or standard execution...
            _actionGuid = null;
            // Both markers are cleared on every exit path: success, cancellation or failure. After
            // this, IsExecuting and IsInContext report false.
            _context.Value = null;

            try
            {
                // Signalling the handle comes before releasing the slot, so a job waiting for the
                // slot resets the handle only after this Set. If the executor was disposed
                // meanwhile, either call throws and this is reported as cancellation.
                _completedWaitHandle.Set();
                singularCts.Dispose();
            }
            catch (ObjectDisposedException e)
            {
                throw new OperationCanceledException("Object was disposed in between", e);
            }
        }
    }

    /// <summary>
    /// Creates an alias for an action so that it is shared across the application.
    /// </summary>
    /// <remarks>
    /// Warning: If the task creating the alias is cancelled through the supplied cancellation token, the action creating the alias will be cancelled whether it is done or not.
    /// </remarks>
    /// <param name="action">The action you want to call.</param>
    /// <param name="delay">The amount of time before executing the action.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Returns the created or executed action as a task.</returns>
    /// <exception cref="ArgumentNullException">If your action is null.</exception>
    public virtual async Task<TResult> ExecuteAsync<TResult>(Func<CancellationToken, Task<TResult>> action, int delay, CancellationToken cancellationToken = default)
    {
        // Same sequence as the non-generic overload, except that the action's result is returned.
        // Keep both in step when changing either.
        if (action is null)
            throw new ArgumentNullException(paramName: nameof(action));

        SingularCancellationTokenSource tempCts = _singularCts;

        lock (tempCts)
            _lastExecution = DateTime.Now;

        // Wait for any previous tasks to clean up before continuing.
        CancellationTokenSource singularCts;
        CancellationToken singularToken;
        try
        {
            singularCts = await _singularCts.AllocateAsync().ConfigureAwait(false);
            singularToken = singularCts.Token;
            _completedWaitHandle.Reset(); // Mark the executor as busy for waiting callers.
        }
        catch (ObjectDisposedException e)
        {
            throw new OperationCanceledException(message: "Object was already disposed", innerException: e);
        }

        try
        {
            singularToken.ThrowIfCancellationRequested();
            cancellationToken.ThrowIfCancellationRequested(); // We might need to cancel here after cleanup from our previous invocation.

            using (var cts = cancellationToken.CanBeCanceled
                ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, singularToken)
                : null)
            {
                var token = cts?.Token ?? singularToken;

                // Indicate that an action is scheduled
                _actionGuid = Guid.Empty;

                if (delay > 0)
                    await Task.Delay(delay, token).ConfigureAwait(false);

                token.ThrowIfCancellationRequested();

                // Control execution context
                _actionGuid = Guid.NewGuid();
                _context.Value = _actionGuid;

                return await action(token).ConfigureAwait(false);
            }
        }
        catch (ObjectDisposedException e)
        {
            if (_isDisposed)
                throw new OperationCanceledException("Object was already disposed", e);

            throw;
        }
        finally
        {
            // AFTER process is complete, either by cancellation or standard execution...
            _actionGuid = null;
            _context.Value = null;

            try
            {
                _completedWaitHandle.Set();
                singularCts.Dispose();
            }
            catch (ObjectDisposedException e)
            {
                throw new OperationCanceledException("Object was disposed in between", e);
            }
        }
    }

    /// <summary>
    /// Cancels any running task and waits for it to finish.
    /// </summary>
    /// <returns>A task that completes when the running task has finished.</returns>
    public virtual Task CancelAndWaitAsync()
    {
        // Cancellation goes through the shared source, so a job still in its delay is stopped as
        // well as a running one.
        _singularCts.CancelAll();

        return WaitAsync();
    }

    /// <summary>
    /// Takes the execution slot of this executor.
    /// The returned object holds the slot until it is disposed.
    /// </summary>
    /// <returns>A task that outputs a disposable object releasing the slot.</returns>
    public virtual async Task<IDisposable> CancelAndBlockAsync()
    {
        // The caller owns the returned object. Until it is disposed, every ExecuteAsync call waits
        // in AllocateAsync.
        return await _singularCts.AllocateAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Cancels any running task while leaving any new task unaffected.
    /// </summary>
    /// <remarks>
    /// Note: This does not await for the running task to complete first, so any awaited result could still return if the task could not be cancelled in time.
    /// </remarks>
    public virtual void Cancel()
    {
        _singularCts.CancelAll();
    }

    /// <summary>
    /// Waits for the method to finish.
    /// </summary>
    /// <param name="timeout">Optional timeout in milliseconds.</param>
    /// <remarks>
    /// Warning: There are many conditions that can invalidate the health and completeness of the task.
    /// Consider this wait overload as a best-effort scenario.
    /// </remarks>
    /// <returns>
    /// True if the task has been completed before any timeout.
    /// False if the object is disposed or times out before the task or dispose event is completed.
    /// </returns>
    public virtual async Task<bool> WaitAsync(int timeout = -1)
    {
        bool ret;

        try
        {
            // The handle starts signalled, so this completes immediately when nothing has run yet.
            // It returns false once the executor is disposed.
            ret = await _completedWaitHandle.GetWaitTask(timeout).ConfigureAwait(false);
        }
        catch (ObjectDisposedException)
        {
            ret = false;
        }

        return ret;
    }

    /// <summary>Blocks the calling thread until the task is complete.</summary>
    /// <returns>true if the task is completed before the timeout; false if the task exits because of the timeout.</returns>
    public virtual bool Wait(int timeout = -1)
    {
        bool ret;

        try
        {
            // This blocks the thread. Calling it from inside the action would wait on the job's
            // own completion signal.
            ret = _completedWaitHandle.WaitOne(timeout);
        }
        catch (ObjectDisposedException)
        {
            ret = false;
        }

        return ret;
    }

    /// <summary>Cancels any running task and releases the resources used by this instance.</summary>
    public virtual void Dispose()
    {
        if (_isDisposed)
            return;

        // Cancellation comes before the disposed flag and the disposals, so a running job receives
        // its token cancellation first. The ObjectDisposedException it may then hit is mapped to
        // OperationCanceledException.
        Cancel(); // Cancel any outstanding operations.
        _isDisposed = true;
        var dispose = _singularCts;
        if (dispose is not null)
            dispose.Dispose();

        var originalDispose = _completedWaitHandle;
        if (originalDispose is not null)
            originalDispose.Dispose();
    }
}
