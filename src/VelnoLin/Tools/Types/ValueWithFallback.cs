namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Builds a <see cref="ValueWithFallback{T}"/> from a value that may be missing.
    /// </summary>
    public static class ValueWithFallback
    {
        /// <summary>
        /// The value when it is there, else <paramref name="fallback"/> marked as a fallback.
        /// </summary>
        public static ValueWithFallback<T> FromNullable<T>(this T? value, T fallback) where T : struct
        {
            return value.HasValue ? new ValueWithFallback<T>(value.Value, false) : new ValueWithFallback<T>(fallback, true);
        }
    }

    /// <summary>
    /// A value together with whether it is a real one or a fallback that stands in for a missing one.
    /// </summary>
    public sealed class ValueWithFallback<T>
    {
        public ValueWithFallback(T value, bool isFallbackValue)
        {
            Value = value;
            IsFallbackValue = isFallbackValue;
        }

        public T Value { get; }

        public bool IsFallbackValue { get; }
    }
}
