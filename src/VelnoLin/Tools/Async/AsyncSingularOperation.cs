using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Async
{
    /// <summary>
    /// An idempotent <see cref="Func{TResult}"/> wrapper which does not allow for execution while an operation is in-progress.
    /// </summary>
    public class AsyncSingularOperation : IDisposable
    {
        /// <summary>
        /// All run state, cancellation and waiting are handled by this executor; this class only
        /// binds one fixed action to it, so every call runs the same delegate.
        /// </summary>
        private readonly AsyncSingularExecutor _asyncExecutor;
        /// <summary>
        /// Fixed at construction and never replaced, so repeated calls always run the same work.
        /// </summary>
        private readonly Func<CancellationToken, Task> _action;

        /// <summary>
        /// Returns true if there is any executing task.
        /// </summary>
        public bool IsExecuting => _asyncExecutor.IsExecuting;

        /// <summary>
        /// Returns true if checked from within the delegated action context.
        /// </summary>
        public bool IsInContext => _asyncExecutor.IsInContext;

        /// <summary>
        /// Create a new <see cref="AsyncSingularOperation"/>.
        /// </summary>
        /// <param name="action">The action to be executed synchronously when invoked.</param>
        public AsyncSingularOperation(Func<CancellationToken, Task> action)
        {
            // Each instance owns its own executor, so separate operations never block one another;
            // only calls through this instance are serialised.
            _asyncExecutor = new AsyncSingularExecutor();
            // The action is stored without a null check, so a null delegate is only detected when
            // the executor invokes it.
            _action = action;
        }

        /// <summary>
        /// Attempt to execute the underlying action, blocking while another invocation may be running.
        /// </summary>
        public virtual Task ExecuteAsync(CancellationToken cancellationToken = default) => _asyncExecutor.ExecuteAsync(_action, cancellationToken);

        /// <summary>
        /// Cancel any running tasks, and wait until all execution stops.
        /// </summary>
        public virtual Task CancelAndWaitAsync() => _asyncExecutor.CancelAndWaitAsync();

        /// <summary>
        /// Attempt to cancel any running tasks. This will call <see cref="CancellationTokenSource.Cancel()"/> on the CTS passed to your delegate in execution.
        /// </summary>
        public virtual void Cancel() => _asyncExecutor.Cancel();

        /// <summary>
        /// Blocks while any task that might be executing is running.
        /// </summary>
        /// <param name="timeout">Time in milliseconds to wait, or -1 to wait indefinitely.</param>
        public virtual void Wait(int timeout = -1) => _asyncExecutor.Wait(timeout);

        /// <summary>
        /// Blocks while any task that might be executing is running.
        /// </summary>
        /// <param name="timeout">Time in milliseconds to wait, or -1 to wait indefinitely.</param>
        /// <returns>Returns true if the execution ended without being signaled, false due to timeout.</returns>
        public virtual Task<bool> WaitAsync(int timeout = -1) => _asyncExecutor.WaitAsync(timeout);

        /// <summary>
        /// Dispose of this operation.
        /// </summary>
        public virtual void Dispose() => _asyncExecutor?.Dispose();
    }
}
