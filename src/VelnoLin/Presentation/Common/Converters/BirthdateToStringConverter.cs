/*
 * Formats a bound DateTime as text for WPF display, using the binding parameter as a .NET format
 * string. It is one-way, and any value it cannot format shows as an asterisk.
 */
using System;
using System.Windows.Data;
using System.Globalization;


namespace VelnoLin.Presentation.Common.Converters
{
    public class BirthdateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || !(value is DateTime)) return "*";
            if (targetType != typeof(string)) return "*";

            string format;
            // A missing or non-string parameter falls back to "G", the general date and long time
            // pattern of the given culture.
            if ((parameter == null) || !(parameter is string))
                format = "G";
            else
                format = (string)parameter;

            DateTime date = (DateTime)value;

            return date.ToString(format, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
