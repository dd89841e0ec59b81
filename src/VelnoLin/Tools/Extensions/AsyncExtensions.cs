using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Runs asynchronous operations to their end for callers that are synchronous. The operations
    /// run on the thread pool, so they do not wait for the caller's synchronization context; their
    /// exceptions reach the caller as they were thrown.
    /// </summary>
    public static class AsyncExtensions
    {
        /// <summary>
        /// Waits for the <paramref name="task"/> and returns its result.
        /// </summary>
        public static TResult CallSynchronous<TResult>(this Task<TResult> task)
        {
            return task.GetAwaiter().GetResult();
        }

        public static void CallSynchronous(Func<CancellationToken, Task> function, CancellationToken cancellationToken)
        {
            Task.Run(() => function(cancellationToken)).GetAwaiter().GetResult();
        }

        public static TResult CallSynchronous<TResult>(Func<CancellationToken, Task<TResult>> function, CancellationToken cancellationToken)
        {
            return Task.Run(() => function(cancellationToken)).GetAwaiter().GetResult();
        }

        public static void CallSynchronous<T1>(Func<T1, CancellationToken, Task> function, T1 arg1, CancellationToken cancellationToken)
        {
            Task.Run(() => function(arg1, cancellationToken)).GetAwaiter().GetResult();
        }

        public static void CallSynchronous<T1, T2, T3>(Func<T1, T2, T3, CancellationToken, Task> function, T1 arg1, T2 arg2, T3 arg3, CancellationToken cancellationToken)
        {
            Task.Run(() => function(arg1, arg2, arg3, cancellationToken)).GetAwaiter().GetResult();
        }

        public static void CallSynchronous<T1, T2, T3, T4>(Func<T1, T2, T3, T4, CancellationToken, Task> function, T1 arg1, T2 arg2, T3 arg3, T4 arg4, CancellationToken cancellationToken)
        {
            Task.Run(() => function(arg1, arg2, arg3, arg4, cancellationToken)).GetAwaiter().GetResult();
        }

        public static TResult CallSynchronous<T1, TResult>(Func<T1, CancellationToken, Task<TResult>> function, T1 arg1, CancellationToken cancellationToken)
        {
            return Task.Run(() => function(arg1, cancellationToken)).GetAwaiter().GetResult();
        }

        public static void CallSynchronous<T1, T2>(Func<T1, T2, CancellationToken, Task> function, T1 arg1, T2 arg2, CancellationToken cancellationToken)
        {
            Task.Run(() => function(arg1, arg2, cancellationToken)).GetAwaiter().GetResult();
        }

        public static TResult CallSynchronous<T1, T2, TResult>(Func<T1, T2, CancellationToken, Task<TResult>> function, T1 arg1, T2 arg2, CancellationToken cancellationToken)
        {
            return Task.Run(() => function(arg1, arg2, cancellationToken)).GetAwaiter().GetResult();
        }

        public static TResult CallSynchronous<T1, T2, T3, TResult>(Func<T1, T2, T3, CancellationToken, Task<TResult>> function, T1 arg1, T2 arg2, T3 arg3, CancellationToken cancellationToken)
        {
            return Task.Run(() => function(arg1, arg2, arg3, cancellationToken)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits for the <paramref name="task"/>; a fault reaches the caller as it was thrown, not
        /// wrapped in an <see cref="AggregateException"/>. Throws <see cref="TimeoutException"/> when
        /// the task has not ended within <paramref name="millisecondsTimeout"/>.
        /// </summary>
        public static void WaitAndUnwrapException(this Task task, int millisecondsTimeout = Timeout.Infinite, CancellationToken cancellationToken = default)
        {
            try
            {
                if (!task.Wait(millisecondsTimeout, cancellationToken))
                    throw new TimeoutException();
            }
            catch (AggregateException)
            {
                // The task has ended with a fault; GetResult below throws it unwrapped.
            }

            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits for the <paramref name="task"/> and returns its result, as <see cref="WaitAndUnwrapException(Task, int, CancellationToken)"/>.
        /// </summary>
        public static TResult WaitAndUnwrapException<TResult>(this Task<TResult> task, int millisecondsTimeout = Timeout.Infinite, CancellationToken cancellationToken = default)
        {
            ((Task)task).WaitAndUnwrapException(millisecondsTimeout, cancellationToken);
            return task.Result;
        }

        /// <summary>
        /// Awaits the <paramref name="task"/>'s result, but gives up when it has not ended within
        /// <paramref name="millisecondsTimeout"/> (<see cref="TimeoutException"/>) or when the token is cancelled
        /// (<see cref="OperationCanceledException"/>); the task itself runs on.
        /// </summary>
        public static async Task<TResult> WaitAsync<TResult>(this Task<TResult> task, int millisecondsTimeout = Timeout.Infinite, CancellationToken cancellationToken = default)
        {
            var ended = await Task.WhenAny(task, Task.Delay(millisecondsTimeout, cancellationToken)).ConfigureAwait(false);
            if (ended != task)
            {
                cancellationToken.ThrowIfCancellationRequested();
                throw new TimeoutException();
            }

            return await task.ConfigureAwait(false);
        }
    }
}
