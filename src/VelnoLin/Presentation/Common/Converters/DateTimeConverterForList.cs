/*
 * Shows DateTime values as short dates in list views and blanks the minimum and maximum DateTime
 * as "no date". ConvertBack parses edited text with the same culture and turns blank or
 * unparseable text into DateTime.MaxValue, which Convert then shows as empty again.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace VelnoLin.Presentation.Common.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeConverterForList : IValueConverter
    {
        // Public Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Return empty string if there is no date available
            if ((value == null) || (targetType != typeof(string))) return string.Empty;

            DateTime date;


            if (value is DateTime)
            {
                date = (DateTime)value;

                // Look for and hande unset dates.
                DateTime newDate = date.Date;
                // Only the date part is compared, so sentinels that carry a time are also caught.
                // For example, MaxValue is 9999-12-31 23:59:59.9999999, its date is 9999-12-31,
                // and it is blanked.
                if (newDate.Equals(DateTime.MinValue.Date) || newDate.Equals(DateTime.MaxValue.Date))
                    return string.Empty;

                return date.ToString("d", culture);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            string dateStr;


            if (value is DateTime)
            {
              return value;
            }

            dateStr = value as string;

            // Returning MaxValue instead of failing lets a user clear a date, and the cleared
            // value round-trips to an empty cell.
            if (string.IsNullOrWhiteSpace(dateStr) || (dateStr == null))
            {
                return DateTime.MaxValue;
            }

            // Parsing uses the binding's culture argument, matching Convert.
            if (!DateTime.TryParse(dateStr, culture, DateTimeStyles.None, out date))
            {
                return DateTime.MaxValue;
            }

            return date;
        }
    }
}
