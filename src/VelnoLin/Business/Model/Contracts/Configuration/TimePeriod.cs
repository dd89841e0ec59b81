using System;

namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>
    /// A span of days, months and years, as configured for the last-media thresholds of the patient
    /// list.
    /// </summary>
    public class TimePeriod
    {
        public TimePeriod()
        {
        }

        public TimePeriod(int days, int months, int years)
        {
            Days = days;
            Months = months;
            Years = years;
        }

        public int Days { get; set; }

        public int Months { get; set; }

        public int Years { get; set; }

        /// <summary>
        /// True when <paramref name="end"/> lies no later than this period after <paramref name="start"/>.
        /// </summary>
        public bool IsBetween(DateTime start, DateTime end)
        {
            return end <= start.AddYears(Years).AddMonths(Months).AddDays(Days);
        }
    }
}
