/*
 * Converts a double to text scaled by 4096 for display in bindings, and parses edited text back by
 * dividing by 4096.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VelnoLin.Presentation.Controls
{
    [ValueConversion(typeof(double), typeof(String))]
    public class IntensityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // For example, 0.5 is shown as "2048.00".
            return String.Format(CultureInfo.InvariantCulture, "{0:f}", (double)value * 4096);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // Unparsable text leaves result at 0, so 0 is returned.
            double.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
            return result / 4096;
        }
    }
}
