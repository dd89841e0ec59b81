using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// An asynchronous task that can be externally completed.
    /// </summary>
    /// <typeparam name="TResult">The result type of the task.</typeparam>
    public class SynchronizerTask<TResult>
    {
        private TaskCompletionSource<TResult> _tcs;
        private bool _isAttached;

        /// <summary>
        /// The task that can be awaited.
        /// </summary>
        public Task<TResult> Task => _tcs.Task;

        /// <summary>
        /// Attaches <see cref="SynchronizerTask{TResult}"/> to a given <paramref name="task"/>.
        /// </summary>
        public void Attach(Task<TResult> task)
        {
            // The lock covers only the check and the flag, never the await, so a second Attach or
            // RunAttached fails fast while the first is still running, and manual completion is
            // refused from here on.
            lock (_tcs)
            {
                if (_isAttached)
                    throw new InvalidOperationException("There was already a task attached.");
                // IsCompleted is already true for the cancelled and faulted states, so the first
                // test alone rejects any finished task.
                if (_tcs.Task.IsCompleted || _tcs.Task.IsCanceled || _tcs.Task.IsFaulted)
                    throw new InvalidOperationException("Cannot attach to a task that is already marked as completed, faulted or cancelled.");

                _isAttached = true;
            }

            // The checks above run synchronously, so their InvalidOperationException reaches the
            // caller; the job's own outcome is passed on to this task by the local function below.
            Complete();

            async void Complete()
            {
                try
                {
                    // Awaiting rethrows the job's first exception unwrapped, so a cancelled job lands
                    // in the OperationCanceledException branch and this task becomes cancelled rather
                    // than faulted.
                    var result = await task.ConfigureAwait(false);
                    _tcs.SetResult(result);
                }
                catch (OperationCanceledException)
                {
                    _tcs.SetCanceled();
                }
                catch (Exception ex)
                {
                    _tcs.SetException(ex);
                }
            }
        }

        /// <summary>
        /// Attaches <see cref="SynchronizerTask{TResult}"/> to a given <paramref name="action"/>.
        /// </summary>
        public void RunAttached(Func<Task<TResult>> action)
        {
            lock (_tcs)
            {
                if (_isAttached)
                    throw new InvalidOperationException("There was already a task attached.");
                if (_tcs.Task.IsCompleted || _tcs.Task.IsCanceled || _tcs.Task.IsFaulted)
                    throw new InvalidOperationException("Cannot attach to a task that is already marked as completed, faulted or cancelled.");

                _isAttached = true;
            }

            Complete();

            async void Complete()
            {
                try
                {
                    // A factory that throws before returning a task is caught below as well, so its
                    // failure also faults this task instead of escaping.
                    var result = await action.Invoke().ConfigureAwait(false);
                    _tcs.SetResult(result);
                }
                catch (OperationCanceledException)
                {
                    _tcs.SetCanceled();
                }
                catch (Exception ex)
                {
                    _tcs.SetException(ex);
                }
            }
        }

        /// <summary>
        /// Create a new synchronizer task.
        /// </summary>
        public SynchronizerTask()
        {
            _tcs = new TaskCompletionSource<TResult>();
        }

        /// <summary>
        /// Resolves the task with the given result.
        /// </summary>
        /// <param name="result">The result to resolve the task with.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void SetCompleted(TResult result)
        {
            lock (_tcs)
            {
                // Once attached, only the job may finish this task; manual completion is rejected
                // so the two sources cannot race.
                if (_isAttached)
                    throw new InvalidOperationException("There was already a task attached.");

                // Without attachment, a second manual completion of any kind makes SetResult throw
                // InvalidOperationException, as the same task cannot be completed twice.
                _tcs.SetResult(result);
            }
        }

        /// <summary>
        /// Cancels the task.
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        public void SetCancelled()
        {
            lock (_tcs)
            {
                if (_isAttached)
                    throw new InvalidOperationException("There was already a task attached.");

                _tcs.SetCanceled();
            }
        }

        /// <summary>
        /// Resolves the task with the given exception.
        /// </summary>
        /// <param name="exception">The exception that resolved the task.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void SetFaulted(Exception exception)
        {
            lock (_tcs)
            {
                if (_isAttached)
                    throw new InvalidOperationException("There was already a task attached.");

                _tcs.SetException(exception);
            }
        }

        /// <summary>
        /// Await this <see cref="SynchronizerTask{TResult}"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        public TaskAwaiter<TResult> GetAwaiter()
        {
            // Exposing the awaiter lets callers await this object directly, with the same
            // semantics as awaiting Task.
            return _tcs.Task.GetAwaiter();
        }

        /// <summary>
        /// Configure awaiting this <see cref="SynchronizerTask{TResult}"/>.
        /// </summary>
        public ConfiguredTaskAwaitable<TResult> ConfigureAwait(bool continueOnCapturedContext)
        {
            return _tcs.Task.ConfigureAwait(continueOnCapturedContext);
        }

        /// <summary>
        /// Wait and get the result as is, without wrapping it in an aggregate exception.
        /// </summary>
        /// <param name="millisecondsTimeout">When to stop waiting for the task to finish.</param>
        /// <param name="cancellationToken">What to use to cancel waiting for the task to finish.</param>
        public TResult WaitAndUnwrapException(int millisecondsTimeout = -1, CancellationToken cancellationToken = default)
        {
            // The default timeout of -1 means waiting without limit.
            return _tcs.Task.WaitAndUnwrapException(millisecondsTimeout, cancellationToken);
        }
    }
}
