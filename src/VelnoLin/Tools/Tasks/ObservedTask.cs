using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// Runs tasks and continuations so that faults are reported through TaskException instead of
    /// going unobserved.
    /// </summary>
    public static class ObservedTask
    {
        public static event EventHandler<ObservedTaskExceptionEventArgs> TaskException;

        public static Task RunObserved(Action action)
        {
            // The StackTrace is captured on the calling thread so handlers can see where the task
            // was started.
            return AttachObservation(Task.Run(action), new StackTrace());
        }

        /// <summary>
        /// Attaches default exception observation to a task.
        /// This utility method is handy when you're working with complex tasks
        /// and you desire to be in control of exceptions instead of using the TPL defaults.
        /// 
        /// Otherwise you must observe task exceptions somehow or your app may be killed
        /// upon finalization of the task. Currently, Task.Dispose and Task.Result also observe
        /// such exceptions but this is an unwanted behavior in certain cases.
        /// 
        /// Useful for using your own default exception handler conveniently or for
        /// fire-and-forget tasks. See MSDN http://msdn.microsoft.com/en-us/library/dd997415.aspx for
        /// details.
        /// </summary>
        public static Task ObserveExceptions(this Task task)
        {
            return AttachObservation(task, new StackTrace());
        }

        /// <summary>
        /// Creates a continuation for the given task. The system makes sure
        /// that any exception thrown within the continuation action gets handled
        /// properly.
        /// </summary>
        public static Task ContinueObservedWith(this Task task, Action<Task> continuationAction)
        {
            return AttachObservation(task.ContinueWith(continuationAction), new StackTrace());
        }

        /// <summary>
        /// Creates a continuation for the given task. The system makes sure
        /// that any exception thrown within the continuation action gets handled
        /// properly.
        /// </summary>
        public static Task ContinueObservedWith(this Task task, Action<Task> continuationAction,
            TaskContinuationOptions continuationOptions)
        {
            return AttachObservation(task.ContinueWith(continuationAction, continuationOptions), new StackTrace());
        }

        private static Task AttachObservation(Task task, StackTrace stackTrace)
        {
            // The continuation runs only for faulted tasks. HideScheduler makes tasks started
            // inside it use the default scheduler rather than the current one.
            task.ContinueWith(
                t => CompletionHandler(t, stackTrace),
                TaskContinuationOptions.HideScheduler | TaskContinuationOptions.NotOnRanToCompletion |
                TaskContinuationOptions.NotOnCanceled);

            // Returns the original task, not the continuation, so callers can keep awaiting or
            // chaining it.
            return task;
        }

        private static void CompletionHandler(Task task, StackTrace stackTrace)
        {
            if (task.IsFaulted)
            {
                AggregateException aggregateException = task.Exception;
                if (aggregateException != null)
                {
                    ObservedTaskExceptionEventArgs args =
                        new ObservedTaskExceptionEventArgs(task, aggregateException, stackTrace);

                    // Handlers mark the fault handled by calling SetObserved on the args.
                    TaskException?.Invoke(task, args);
                    if (!args.Observed)
                    {
                        // A fault nobody observes is rethrown on a thread-pool thread, where an
                        // unhandled exception ends the process.
                        ThreadPool.QueueUserWorkItem(Throw, aggregateException);
                    }
                }
            }
        }

        [DebuggerHidden]
        private static void Throw(object exception)
        {
            throw (Exception)exception;
        }
    }

    /// <summary>
    /// Derives from UnobservedTaskExceptionEventArgs so handlers get the same SetObserved and
    /// Observed members.
    /// </summary>
    public class ObservedTaskExceptionEventArgs : UnobservedTaskExceptionEventArgs
    {
        public ObservedTaskExceptionEventArgs(Task task, AggregateException exception, StackTrace callerStack)
            : base(exception)
        {
            Task = task;
            CallerStack = callerStack;
        }

        public StackTrace CallerStack { get; }

        public Task Task { get; }
    }
}
