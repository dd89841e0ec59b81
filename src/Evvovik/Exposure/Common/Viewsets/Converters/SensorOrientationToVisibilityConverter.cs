using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converts a sensor orientatien to a visibility value and vice versa.
    /// </summary>
    [ValueConversion(typeof(SensorOrientation), typeof(Visibility), ParameterType = typeof(SensorOrientation))]
    public class SensorOrientationToVisibilityConverter: IValueConverter
    {
        /// <summary>
        /// Converts the value to a value for the binding target.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// A return value of <see cref="DependencyProperty.UnsetValue" /> indicates
        /// that the converter did not produce a value, and that the binding will use
        /// the <see cref="BindingBase.FallbackValue" /> if it is available, or else
        /// it will use the default value. A return value of <see cref="Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the <see cref="BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-matching orientation gives Hidden rather than Collapsed, so the element keeps
            // its layout space. A missing parameter also gives Hidden.
            return parameter != null && (SensorOrientation)value == (SensorOrientation)parameter ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Converts the value back to a value for the binding source.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// A return value of <see cref="DependencyProperty.UnsetValue" /> indicates
        /// that the converter did not produce a value, and that the binding will use
        /// the <see cref="BindingBase.FallbackValue" /> if it is available, or else
        /// it will use the default value. A return value of <see cref="Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the <see cref="BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to the parameter orientation. Hidden and Collapsed both write
            // Undefined, and so does a missing parameter.
            return parameter != null
                ? ((Visibility)value == Visibility.Visible ? (SensorOrientation)parameter : SensorOrientation.Undefined)
                : SensorOrientation.Undefined;
        }
    }
}
