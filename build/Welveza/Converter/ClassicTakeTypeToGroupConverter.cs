using System;
using System.Globalization;
using System.Windows.Data;

namespace WELVEZA.Converter
{
    /// <summary>
    ///     Converter class for converting SIDEXIS 3D/2D take type to view group.
    /// </summary>
    public class ClassicTakeTypeToGroupConverter : IValueConverter
    {
        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var takeType = value as string;
            // Non-string values leave the binding target unchanged rather than being grouped.
            if (takeType == null)
                return Binding.DoNothing;

            // Special case: 'VF' is for Volume 3D only!
            if (takeType.Contains("VF"))
                return "3D";

            // Matching is case-sensitive substring search, so e.g. "XV2" is grouped 3D but "xv" is
            // 2D.
            return takeType.Contains("XV") ? "3D" : "2D";
        }

        /// <summary>
        ///     Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">'ConvertBack' not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
