/*
 * Formats a bound double as a percentage with two decimals and shows "-" when the value is NaN.
 * Every read of Instance returns a new converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VelnoLin.Presentation.Common.Converters
{
    /// <inheritdoc cref="IValueConverter" />
    public class NanDoubleToStringConverter : IValueConverter
    {
        /// <inheritdoc cref="NanDoubleToStringConverter" />
        public static NanDoubleToStringConverter Instance => new NanDoubleToStringConverter();

        /// <inheritdoc cref="IValueConverter.Convert" />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue for anything that is not a double makes the binding fall back
            // to its own fallback value.
            if (value == null || value == DependencyProperty.UnsetValue || !(value is double))
            {
                return DependencyProperty.UnsetValue;
            }

            // No format provider is passed, so the current culture applies. For example, 0.1234
            // becomes "12.34%" under en-US.
            return double.IsNaN((double)value) ? "-" : string.Format("{0:P2}", value);
        }

        /// <inheritdoc cref="IValueConverter.ConvertBack" />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack is not supported.");
        }
    }
}
