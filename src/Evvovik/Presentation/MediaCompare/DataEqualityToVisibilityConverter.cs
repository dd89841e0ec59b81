/*
 * Multi-value converter that makes an element visible only when the first two bound values are the
 * same object, and hidden otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaCompare
{
    public class DataEqualityToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values the binding target is left unchanged.
            if (values == null || values.Length < 2)
            {
                return Binding.DoNothing;
            }

            // The comparison uses object ==, so it checks reference identity: two separately boxed
            // 5s yield Hidden. Hidden still reserves layout space.
            return values[0] == values[1] ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
