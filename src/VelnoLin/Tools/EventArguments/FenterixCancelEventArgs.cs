using System.ComponentModel;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Provides data for a cancellable event.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public class FenterixCancelEventArgs<TValue> : CancelEventArgs
    {
        /// <summary>
        /// Creates a new <see cref="FenterixCancelEventArgs{TValue}"/>.
        /// </summary>
        /// <param name="cancel"></param>
        /// <param name="value"></param>
        public FenterixCancelEventArgs(bool cancel, TValue value)
            : base(cancel)
        {
            // The base constructor sets the initial Cancel flag; a handler can still flip Cancel,
            // while Value stays read-only.
            Value = value;
        }

        /// <summary>
        /// Creates a new <see cref="FenterixCancelEventArgs{TValue}"/>.
        /// </summary>
        /// <param name="value"></param>
        public FenterixCancelEventArgs(TValue value)
        {
            // Cancel starts as false here, so the event proceeds unless a handler sets it.
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public TValue Value { get; private set; }
    }
}
