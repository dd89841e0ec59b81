using System;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.Extensions
{
    /// <summary>
    /// Contains extension methods for <see cref="Range{T}"/>.
    /// </summary>
    public static class RangeExtensions
    {
        /// <summary>
        /// Converts a provided <see cref="double"/> value to a percentage between 0-100 based on a <see cref="Range{T}"/> instance.
        /// </summary>
        /// <param name="range">The range to use to evaluate the converted <see cref="double"/> value.</param>
        /// <param name="valueInRange">A value that is within the provided <paramref name="range"/>.</param>
        /// <returns>>The converted <see cref="double"/> value to a percentage between 0-100.</returns>
        public static decimal ToPercentage(this Range<double> range, double valueInRange)
        {
            // Values outside the range clamp to the nearest end, so the result always stays within
            // 0-100 and the division below only runs for in-range values.
            if (range.IsInRange(valueInRange) == false)
                return IsAboveMaximum(range, valueInRange) ? 100 : 0;
            
            // Works in decimal so rounding to two places is exact; for a range of -100 to 100 and
            // a value of 50 this gives 150 * 100 / 200 = 75.00. A range whose minimum equals its
            // maximum divides by zero here.
            return Math.Round((decimal)((valueInRange - range.Minimum) * 100) / (decimal)(range.Maximum - range.Minimum), 2);
        }

        /// <summary>
        /// Determines whether a provided value is within the current <see cref="Range{T}"/> instance.
        /// </summary>
        /// <param name="range">The range to evaluate the provided <paramref name="valueToCheck"/> against.</param>
        /// <param name="valueToCheck">The <see cref="double"/> value to evaluate.</param>
        /// <returns>True if the provided value is within the provided <see cref="Range{T}"/> instance, otherwise; false.</returns>
        public static bool IsInRange(this Range<double> range, double valueToCheck)
        {
            // Both bounds are inclusive, so a value equal to the minimum or maximum counts as in
            // range.
            return IsBelowMinimum(range, valueToCheck) == false && IsAboveMaximum(range, valueToCheck) == false;
        }

        private static bool IsBelowMinimum(this Range<double> range, double valueToCheck)
        {
            return valueToCheck < range.Minimum;
        }

        private static bool IsAboveMaximum(this Range<double> range, double valueToCheck)
        {
            return valueToCheck > range.Maximum;
        }
    }
}
