using System;
using System.Globalization;
using System.Windows.Data;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// <see cref="IValueConverter"/> interface targeted to screen transparency levels 
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class AlphaConverter : IValueConverter
    {
        /// <summary>
        /// Converts from double to string
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Scales to a percentage with two decimals and the invariant culture, so 0.25 always
            // shows as "25.00".
            return string.Format(CultureInfo.InvariantCulture, "{0:f}", (double)value * 100);
        }

        /// <summary>
        /// Converts back from string to double 
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // Text that fails to parse leaves result at 0, so the level becomes 0; "25.00" reads
            // back as 0.25.
            double.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
            return result / 100;
        }
    }
}
