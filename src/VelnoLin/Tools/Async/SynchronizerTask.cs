using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Tools.Async;

/// <summary>
/// This is a wrapper around <see cref="TaskCompletionSource{T}"/>
/// </summary>
/// <remarks>
/// In case you need to construct a <see cref="Task"/> or a task chain, you can use this class to mark the task as completed or faulted.
/// </remarks>
public class SynchronizerTask
{
    private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

    /// <summary>
    /// Indicator, if a task was attached to this synchronizer.
    /// </summary>
    private bool _isAttached;
    
    /// <summary>
    /// The attached task.
    /// </summary>
    public Task Task => _tcs.Task;

    /// <summary>
    /// Attach a task to this synchronizer.
    /// </summary>
    public void Attach(Task task)
    {
        // Locking on the completion source makes the check and the flag update one step, so of two
        // concurrent attach calls only one can pass.
        lock (_tcs)
        {
            if (_isAttached)
                throw new InvalidOperationException("There was already a task attached.");
            
            // An attach is refused once the task has been set by hand, because its outcome could
            // no longer be delivered.
            if (_tcs.Task.IsCompleted)
                throw new InvalidOperationException("Cannot attach to a task that is already marked as completed, faulted or cancelled.");

            _isAttached = true;
        }

        _ = AwaitAttachedAsync();

        async Task AwaitAttachedAsync()
        {
            try
            {
                // The continuation does not return to the captured context, so finishing the task does
                // not depend on the caller's context being free.
                await task.ConfigureAwait(false);
                _tcs.SetResult(null);
            }
            catch (OperationCanceledException)
            {
                // This also catches TaskCanceledException, so a cancelled source task shows as
                // cancelled rather than faulted.
                _tcs.SetCanceled();
            }
            catch (Exception e)
            {
                // Awaiting unwraps AggregateException, so only its first inner exception is passed on.
                _tcs.SetException(e);
            }
        }
    }
    
    /// <summary>
    /// Run an asynchronous action attached to this synchronizer.
    /// </summary>
    /// <param name="action">The action to attach.</param>
    /// <remarks>It will wait for the action to complete.</remarks>
    public void RunAttached(Func<Task> action)
    {
        lock (_tcs)
        {
            if (_isAttached)
                throw new InvalidOperationException("There was already a task attached.");
            
            if (_tcs.Task.IsCompleted)
                throw new InvalidOperationException("Cannot attach to a task that is already marked as completed, faulted or cancelled.");

            _isAttached = true;
        }

        _ = RunAttachedAsync();

        async Task RunAttachedAsync()
        {
            try
            {
                // The action runs after the flag is set, so an exception it throws before returning a
                // task is caught below and faults this task.
                await action().ConfigureAwait(false);
                _tcs.SetResult(null);
            }
            catch (OperationCanceledException)
            {
                _tcs.SetCanceled();
            }
            catch (Exception e)
            {
                _tcs.SetException(e);
            }
        }
    }

    /// <summary>
    /// Mark the task as completed successfully.
    /// </summary>
    public void SetCompleted()
    {
        var tcs = _tcs;

        lock (tcs)
        {
            // After an attach, the attached task alone decides the outcome. A second manual set
            // also throws, from the completion source itself.
            if (_isAttached)
                throw new InvalidOperationException("There was already a task attached.");
            
            tcs.SetResult(default);
        }
    }
    
    /// <summary>
    /// Mark the task as cancelled.
    /// </summary>
    public void SetCancelled()
    {
        var tcs = _tcs;

        lock (tcs)
        {
            if (_isAttached)
                throw new InvalidOperationException("There was already a task attached.");
            
            tcs.SetCanceled();
        }
    }

    /// <summary>
    /// Mark the task as faulted.
    /// </summary>
    /// <param name="exception">The exception with which we faulted.</param>
    public void SetFaulted(Exception exception)
    {
        var tcs = _tcs;

        lock (tcs)
        {
            if (_isAttached)
                throw new InvalidOperationException("There was already a task attached.");
            
            tcs.SetException(exception);
        }
    }

    /// <summary>
    /// Hidden from IntelliSense, but this is what lets callers write "await synchronizer".
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    public TaskAwaiter GetAwaiter() => ((Task)_tcs.Task).GetAwaiter();
    
    /// <summary>
    /// The cast to Task hides the object result, so callers only see completion.
    /// </summary>
    public ConfiguredTaskAwaitable ConfigureAwait(bool continueOnCapturedContext) => ((Task)_tcs.Task).ConfigureAwait(continueOnCapturedContext);
    public void WaitAndUnwrapException(int millisecondsTimeout = -1, CancellationToken cancellationToken = default) => _tcs.Task.WaitAndUnwrapException(millisecondsTimeout, cancellationToken);
}
