/*
 * Turns null, or a value whose text is exactly "NULL", into an empty string for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VelnoLin.Presentation.Common.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class NullToEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The comparison is case-sensitive, so "null" passes through unchanged. Other
                // values are returned as the original object, not as their ToString text.
                if (value.ToString().Equals("NULL")) return string.Empty;
                else return value;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
