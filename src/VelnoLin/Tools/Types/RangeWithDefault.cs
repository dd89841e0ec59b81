using System;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Lets the type argument be inferred: RangeWithDefault.Of(0d, 100d, 50d) is [0,100] with the default 50.
    /// </summary>
    public static class RangeWithDefault
    {
        /// <summary>
        /// Creates the range; the minimum must not lie above the maximum, and the default must lie within them.
        /// </summary>
        public static RangeWithDefault<T> Of<T>(T minimum, T maximum, T defaultValue) where T : IComparable<T>
        {
            if (minimum.CompareTo(maximum) > 0)
            {
                throw new FenterixInvalidArgumentException($"The minimum {minimum} lies above the maximum {maximum}.", nameof(minimum), minimum);
            }

            if (minimum.CompareTo(defaultValue) > 0 || defaultValue.CompareTo(maximum) > 0)
            {
                throw new FenterixInvalidArgumentException($"The default {defaultValue} lies outside [{minimum}, {maximum}].", nameof(defaultValue), defaultValue);
            }

            return new RangeWithDefault<T>(minimum, maximum, defaultValue);
        }
    }

    /// <summary>
    /// The closed range [Minimum, Maximum] of a setting and the value it starts with or is reset to.
    /// Created through <see cref="RangeWithDefault.Of{T}"/>; it never changes afterwards.
    /// </summary>
    public sealed class RangeWithDefault<T> where T : IComparable<T>
    {
        internal RangeWithDefault(T minimum, T maximum, T defaultValue)
        {
            Minimum = minimum;
            Maximum = maximum;
            DefaultValue = defaultValue;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        public T DefaultValue { get; }

        /// <summary>
        /// True when the value lies within the range, both ends included.
        /// </summary>
        public bool ContainsValue(T value)
        {
            return Minimum.CompareTo(value) <= 0 && value.CompareTo(Maximum) <= 0;
        }

        /// <summary>
        /// The value itself when it lies within the range, else the nearer end.
        /// </summary>
        public T ClampValue(T value)
        {
            return value.Clamp(Minimum, Maximum);
        }

        public override bool Equals(object obj)
        {
            return obj is RangeWithDefault<T> other
                   && Equals(Minimum, other.Minimum) && Equals(Maximum, other.Maximum) && Equals(DefaultValue, other.DefaultValue);
        }

        public override int GetHashCode()
        {
            return (Minimum?.GetHashCode() ?? 0) ^ (Maximum?.GetHashCode() ?? 0) ^ (DefaultValue?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return string.Format("[{0} - {1}], default {2}", Minimum, Maximum, DefaultValue);
        }
    }
}
