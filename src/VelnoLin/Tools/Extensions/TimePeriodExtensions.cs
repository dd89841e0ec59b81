using System;

namespace VelnoLin.Tools.Extensions
{
    public static class TimePeriodExtensions
    {
        /// <summary>
        /// Gets the total amount of months that lie between the two specified dates.
        /// </summary>
        /// <param name="startDate">The lower limit of the date range of interest.</param>
        /// <param name="finishDate">The upper limit of the date range of interest.</param>
        /// <returns>The total months between the specified limit.</returns>
        public static int GetMonthDifference(this DateTime startDate, DateTime finishDate)
        {
            // Starts at -1 because the loop also counts the start date itself.
            int monthCount = -1;
            DateTime currentDate = startDate;

            // Only dates are compared, so times of day are ignored.
            while (finishDate.Date >= currentDate.Date)
            {
                //counting up all the passing months until to reach the date of the end date
                monthCount++;
                // Each step adds to the original start date, so a month-end start does not drift
                // earlier, as with 31 Jan, 28 Feb, 31 Mar.
                currentDate = startDate.AddMonths(monthCount + 1);
            }

            return monthCount;
        }

        /// <summary>
        /// Gets the total amount of years that lie between the two specified dates.
        /// </summary>
        /// <param name="startDate">The lower limit of the date range of interest.</param>
        /// <param name="finishDate">The upper limit of the date range of interest.</param>
        /// <returns>The total years between the specified limit.</returns>
        public static int GetYearsDifference(this DateTime startDate, DateTime finishDate)
        {
            // Works like the month count: equal dates give 0 and a finish before the start gives
            // -1.
            int yearCount = -1;

            while (finishDate.Date >= startDate.Date)
            {
                //counting up all the passing years until to reach the date of the end date
                yearCount++;
                // Adding one year to 29 Feb gives 28 Feb, and later years stay on the 28th.
                startDate = startDate.AddYears(1);
            }

            return yearCount;
        }
    }
}
