/*
 * Turns a bound boolean into a WPF Visibility for one-way bindings. Only a boxed true shows the
 * element; false, null or any non-bool value collapses it.
 */
namespace Evvovik.Presentation.SettingsManagement.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }
    }
}
