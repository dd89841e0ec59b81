using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Extensions for tasks.
    /// </summary>
    internal static class TaskExtensions
    {
        public static T WaitAndUnwrapExceptionWithSwallowing<T>(
            this Task<T> task,
            int millisecondsTimeout = Timeout.Infinite,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            Assertion.NotNull(task, nameof(task));

            // Registered before waiting so the fault is observed even when the wait times out or
            // is cancelled and the task is left running.
            SwallowException(task);

            try
            {
                // Returns false on timeout; cancellation of the token throws
                // OperationCanceledException directly rather than inside an AggregateException.
                if (!task.Wait(millisecondsTimeout, cancellationToken))
                    throw new TimeoutException();
                return task.Result;
            }
            catch (AggregateException ae)
            {
                // If the inner exception is a OperationCanceledException, then the task was cancelled. In that
                // case, we throw the OperationCanceledException directly to make it compatible with caller code
                // that expect an OperationCanceledException.
                //
                // This still has the side effect of swallowing any other AggregateExceptions that might be in
                // the underlying exceptions, but it's a more "sane" stacktrace.

                // If the task throws just one exception, we can just rethrow that exception
                if (ae.InnerExceptions.Count == 1)
                    ExceptionDispatchInfo.Capture(ae.InnerExceptions[0]).Throw();

                // Otherwise rethrow the exception
                throw;
            }
        }

        /// <summary>
        /// Fire-and-forget: async void returns to the caller at the first await, and the empty
        /// catch keeps any exception from escaping it.
        /// </summary>
        private static async void SwallowException(this object task)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's context, which may be
            // blocked in Wait.
            try { await ((Task)task).ConfigureAwait(false); }
            catch { }
        }
    }
}
