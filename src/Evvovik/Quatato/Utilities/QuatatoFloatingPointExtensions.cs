using System;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Extensions for floating point comparison. Use these vs == or !=.
    /// </summary>
    public static class QuatatoFloatingPointExtensions
    {
        /// <summary>
        /// Epsilon - This is the allowed relative difference between the 2 doubles you want to compare.
        /// </summary>
        private const double EPSILON_BASE = 1e-15;

        /// <summary>
        /// Safer floating point comparison - safer than "Math.Abs(value-toCompare) < something "
        /// </summary>
        /// <param name="value">this</param>
        /// <param name="toCompare">toCompare</param>
        /// <returns></returns>
        public static bool AlmostEqual(this double value, double toCompare)
        {
            // Infinities only match an infinity of the same sign; the relative tolerance below
            // would be infinite or NaN for them.
            if (double.IsInfinity(value) || double.IsInfinity(toCompare))
            {
                return (double.IsPositiveInfinity(value) && double.IsPositiveInfinity(toCompare)) || 
                       (double.IsNegativeInfinity(value) && double.IsNegativeInfinity(toCompare));
            }

            // Tolerance scales with the larger magnitude: comparing 1.0 with 1.0+1e-16 allows
            // 1e-15, so they are equal. Comparing 0 with 0 passes (0 <= 0), but 0 with any nonzero
            // value fails. NaN never compares equal.
            double epsilon = Math.Max(Math.Abs(value), Math.Abs(toCompare)) * EPSILON_BASE;

            return Math.Abs(value - toCompare) <= epsilon; 
        }

        /// <summary>
        /// Compares a double and a float via Epsilon
        /// </summary>
        /// <param name="value">this</param>
        /// <param name="toCompare">toCompare</param>
        /// <returns>whether the two values are almost equal given epsilon</returns>
        public static bool AlmostEqual(this double value, float toCompare)        
        {
            // A float widened to double keeps its float rounding error (e.g. 0.1f is about
            // 0.10000000149), which exceeds 1e-15 relative, so 0.1 and 0.1f compare unequal.
            return AlmostEqual(value, (double)toCompare);
        }

        public static bool AlmostEqual(this float value, double toCompare)
        {
            return AlmostEqual((double)value, toCompare);
        }

        public static bool AlmostEqual(this float value, float toCompare)
        {
            return AlmostEqual((double)value, (double)toCompare);
        }
    }
}
