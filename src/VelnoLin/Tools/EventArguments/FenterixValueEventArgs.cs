using System;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Provides data for value events.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public class FenterixValueEventArgs<TValue> : EventArgs
    {
        private readonly TValue _value;

        /// <summary>
        /// Creates a new <see cref="FenterixValueEventArgs{TValue}"/>.
        /// </summary>
        /// <param name="value"></param>
        public FenterixValueEventArgs(TValue value)
        {
            // The value is readonly, so every handler of one raised event sees the same value.
            _value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public TValue Value => _value;
    }
}
