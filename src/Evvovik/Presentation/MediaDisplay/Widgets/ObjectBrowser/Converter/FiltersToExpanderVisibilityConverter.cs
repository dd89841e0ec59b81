/*
 * Shows an expander when any of several bound counts is a positive int. Values that are not ints
 * are ignored, a null array leaves the target unchanged, and conversion is one-way only.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Converter
{
    public class FiltersToExpanderVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // For example, {0, "x", 3} gives Visible, while {0, 0} or an empty array gives
            // Collapsed.
            if (values.Any(x => x is int && ((int)x) > 0))
            return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }
    }
}
