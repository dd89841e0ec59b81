/*
 * Turns an annotation count into expander visibility: any positive int gives Visible, and zero or
 * a negative gives Collapsed. Conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Converter
{
    public class AnnotationsToExpanderVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not an int returns DoNothing, which leaves the target's
            // current value unchanged.
            if (!(value is int))
                return Binding.DoNothing;
            
            var visibility = Visibility.Collapsed;
            if (((int)value) > 0)
                visibility = Visibility.Visible;
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }
    }
}
