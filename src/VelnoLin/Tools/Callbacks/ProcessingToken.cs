using System;

namespace VelnoLin.Tools.Callbacks
{
    /// <summary>
    /// Used to keep track of a processing unit.
    /// </summary>
    public sealed class ProcessingToken<TResult>
    {
        /// <summary>
        /// Is invoked when the associated processing unit operation succeeds.
        /// </summary>
        public Action<TResult> OnSuccess { get; set; }

        /// <summary>
        /// Is invoked when the associated processing unit operation fails.
        /// </summary>
        public Action<Exception> OnError { get; set; }

        /// <summary>
        /// Is invoked when the associated processing unit operation is cancelled.
        /// </summary>
        public Action OnCancellation { get; set; }
    }
}
