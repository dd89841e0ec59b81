using System;

namespace VelnoLin.Tools.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Ensure that the given <paramref name="dateTime"/> is not smaller than the min supported sidexis date (1.1.1880).
        /// </summary>
        public static DateTime EnsureSidexisMinDataTime(this DateTime dateTime)
        {
            var sidexisMinValue = new DateTime(1880, 1, 1);
            // Any earlier value, including DateTime.MinValue, is raised to midnight of 1 January
            // 1880, with the Kind reset to Unspecified.
            if (dateTime < sidexisMinValue) return sidexisMinValue;

            return dateTime;
        }
    }
}
