using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converter from a <see cref="VelnoLin.Data.Dto.Viewsets.Rect" /> to <see cref="System.Windows.Rect" /> and vice versa.
    /// </summary>
    [ValueConversion(typeof(VelnoLin.Data.Dto.Viewsets.Rect), typeof(Rect))]
    public class RectToWindowsRectConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="VelnoLin.Data.Dto.Viewsets.Rect" /> to <see cref="System.Windows.Rect" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The target value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast directly with no UnsetValue or type check, so the binding source
            // must supply the DTO rectangle. Any other type throws InvalidCastException.
            return ((VelnoLin.Data.Dto.Viewsets.Rect) value).TransformRectangle();
        }

        /// <summary>
        /// Converts a <see cref="System.Windows.Rect" /> to <see cref="VelnoLin.Data.Dto.Viewsets.Rect" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The target value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A round trip keeps its value only as long as TransformRectangleBack mirrors
            // TransformRectangle.
            return ((Rect)value).TransformRectangleBack();
        }
    }
}
