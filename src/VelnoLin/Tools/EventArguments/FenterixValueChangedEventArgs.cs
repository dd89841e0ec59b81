using System;
using System.Globalization;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Relays a value change.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class FenterixValueChangedEventArgs<T> : EventArgs
    {
        private readonly T _oldValue;
        private readonly T _newValue;

        /// <summary>
        /// Creates a new event arg for an object changing.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public FenterixValueChangedEventArgs(T oldValue, T newValue)
        {
            // Both values are readonly and stored as given; null is allowed when T is a reference
            // type.
            _oldValue = oldValue;
            _newValue = newValue;
        }

        /// <summary>
        /// Gets the original value.
        /// </summary>
        public T OldValue => _oldValue;

        /// <summary>
        /// Gets the changed value.
        /// </summary>
        public T NewValue => _newValue;

        /// <inheritdoc/>
        public override string ToString()
        {
            // Invariant culture keeps the text the same on every machine, so numbers and dates in
            // the values do not change format with the user's locale.
            return string.Format(CultureInfo.InvariantCulture, "Old: {0}" + ", New: {1}", OldValue, NewValue);
        }
    }
}
