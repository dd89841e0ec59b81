/*
 * Maps a bool to Visibility for WPF bindings and back. False becomes Hidden rather than Collapsed,
 * so the element keeps its layout space while invisible.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;


namespace VelnoLin.Presentation.Common.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool yields UnsetValue, so the binding uses its FallbackValue
            // or the property's default.
            if (value == null || value == DependencyProperty.UnsetValue || !(value is bool))
                return DependencyProperty.UnsetValue;

            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || !(value is Visibility))
                return DependencyProperty.UnsetValue;

            // Both Hidden and Collapsed come back as false.
            return ((Visibility)value) == Visibility.Visible;
        }
    }
}
