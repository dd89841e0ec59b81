using System;
using System.Globalization;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Common.Resources.Properties;


namespace Evvovik.Sidexis.Presentation.Common.Extensions
{
    /// <summary>
    /// Holds extensions methods to generate appropriate relative time labels
    /// </summary>
    public static class TimePeriodLocalizer
    {
        /// <summary>
        /// Returns a relative time period between the specified time and <see cref="DateTime.Now"/> rounded down to the next full year/month/day. Presents the date as full date if dates not in the past.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string GetPeriodUntilNow(this DateTime dateTime)
        {
            return GetPeriodUntilNow(dateTime, DateTime.Now);
        }

        /// <summary>
        /// Returns a relative time period between the specified time and <see cref="DateTime.Now"/> rounded down to the next full year/month/day. Presents the date as full date if dates not in the past.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="referenceTime"></param>
        /// <returns></returns>
        public static string GetPeriodUntilNow(DateTime dateTime, DateTime referenceTime)
        {
            string yearsFormat = TimePeriodResources.YearsText;
            string yearFormat = TimePeriodResources.SingleYearText;
            string monthsFormat = TimePeriodResources.MonthsText;
            string monthFormat = TimePeriodResources.SingleMonthText;
            string daysFormat = TimePeriodResources.DaysText;
            string dayFormat = TimePeriodResources.SingleDayText;
            string todayFormat = TimePeriodResources.TodayText;

            // Uses calendar dates only, so the time of day does not change the day count.
            var timeSpan = referenceTime.Date - dateTime.Date;
            var days = (int)timeSpan.TotalDays;
            var months = dateTime.GetMonthDifference(referenceTime);

            // only generate date if it is in the future
            if (referenceTime < dateTime)
            {
                return dateTime.ToString(CultureInfo.CurrentCulture);
            }

            // check for month difference at least 11 (just in case we don't have 12 months in the month to write out...)
            if (months >= 11)
            {
                // round up only if less than a month passed in the last year
                if (months % 12 >= 11)
                {
                    // when rounding up the last year, stay with years and do not switch back to
                    // months. The word will not normally tolerate a statement like 13 months.
                    var years = months / 12 + 1;
                    return string.Format(
                        years == 1 ? yearFormat : yearsFormat,
                        years.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // round down
                    var years = months / 12;
                    return string.Format(
                        years == 1 ? yearFormat : yearsFormat,
                        years.ToString(CultureInfo.InvariantCulture));
                }
            }
            
            // if not 0 months present a month string
            if (months != 0)
            {
                // return the month presentation string for 1 month
                if (months == 1)
                {
                    // The single-month text is returned without formatting, so it carries no
                    // number placeholder.
                    return monthFormat;
                }

                // for any month > 1 present months together with number of months
                if (months > 1)
                {
                    return string.Format(
                        monthsFormat,
                        months.ToString(CultureInfo.InvariantCulture));
                }
            }

            // add the extra day (year is not possible here because of if branch 2 blocks earlier)       
            if (days != 0)
            {
                if (days == 1)
                {
                    // Single-day text is returned as is, like the single-month text.
                    return dayFormat;
                }
            }
            else
            {
                // special case for 0
                return todayFormat;
            }

            return string.Format(
                daysFormat,
                days.ToString(CultureInfo.InvariantCulture));
        }
    }
}
