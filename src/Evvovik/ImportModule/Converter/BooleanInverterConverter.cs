/*
 * Negates a boolean in both binding directions, so a round trip returns the original value; for
 * example, true shows as false and false is written back as true. Any value that is not a bool
 * throws ArgumentException instead of being passed through. Because "is bool" is false for null,
 * that includes null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class BooleanInverterConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (value is bool)
            {
                return (!(bool)value);
            }
            else
            {
                throw new ArgumentException("Invalid type");
            }
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (value is bool)
            {
                return (!(bool)value);
            }
            else
            {
                throw new ArgumentException("Invalid type");
            }
        }
    }
}
