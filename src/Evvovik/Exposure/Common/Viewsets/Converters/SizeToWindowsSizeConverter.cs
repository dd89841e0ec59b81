using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converter from a <see cref="VelnoLin.Data.Dto.Viewsets.Size" /> to <see cref="System.Windows.Size" /> and vice versa.
    /// </summary>
    [ValueConversion(typeof(VelnoLin.Data.Dto.Viewsets.Size), typeof(Size))]
    public class SizeToWindowsSizeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="VelnoLin.Data.Dto.Viewsets.Size" /> to <see cref="System.Windows.Size" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The target value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast directly with no UnsetValue or type check, so the binding source
            // must supply the DTO size. Any other type throws InvalidCastException.
            return ((VelnoLin.Data.Dto.Viewsets.Size)value).TransformSize();
        }

        /// <summary>
        /// Converts a <see cref="System.Windows.Size" /> to <see cref="VelnoLin.Data.Dto.Viewsets.Size" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The target value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A round trip keeps its value only as long as TransformSizeBack mirrors
            // TransformSize.
            return ((Size)value).TransformSizeBack();
        }
    }
}
