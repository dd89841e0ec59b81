using System;

namespace VelnoLin.Tools.Callbacks
{
    /// <summary>
    /// Is a multi-sub-callback similar to async/await but supports events.
    /// </summary>
    public sealed class TaskCallback<TContext, TResult>
    {
        private readonly Action<TContext, TResult> _onSuccess;
        private readonly Action<TContext, Exception> _onError;

        /// <summary>
        /// Is called when the task is finishing normally, successfully.
        /// </summary>
        public Action<TContext, TResult> OnSuccess => _onSuccess;

        /// <summary>
        /// Is called when an error has been occurred during the operation. It is not necessary invoked because the task can be canceled.
        /// </summary>
        public Action<TContext, Exception> OnError => _onError;

        /// <summary>
        /// Initializes an instance with the success and error callbacks.
        /// </summary>
        public TaskCallback(Action<TContext, TResult> onSuccess, Action<TContext, Exception> onError)
        {
            // Callbacks are stored as given; a null handler is not rejected here.
            _onSuccess = onSuccess;
            _onError = onError;
        }
    }
}
