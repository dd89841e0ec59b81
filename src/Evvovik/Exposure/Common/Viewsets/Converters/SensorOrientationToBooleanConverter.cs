using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Exposure.Common.Viewsets.Converters
{
    /// <summary>
    /// Converts a sensor orientatien to a boolean value and vice versa.
    /// </summary>
    [ValueConversion(typeof(SensorOrientation), typeof(bool), ParameterType = typeof(SensorOrientation))]
    public class SensorOrientationToBooleanConverter: IValueConverter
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
            // With no parameter the result is always false. Otherwise the result is true only when
            // the bound orientation equals the parameter, so several controls bound with different
            // parameters behave like a group of options.
            return parameter != null && (SensorOrientation)value == (SensorOrientation)parameter;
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
            // An unchecked control writes nothing back, so the control unchecked when another of
            // its group is checked leaves the newly chosen orientation in place. A missing
            // parameter writes Undefined, whatever the control state is.
            return parameter != null
                ? ((bool)value ? (SensorOrientation)parameter : Binding.DoNothing)
                : SensorOrientation.Undefined;
        }
    }
}
