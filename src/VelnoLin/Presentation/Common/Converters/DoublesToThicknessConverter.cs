/*
 * Builds a WPF Thickness from up to four bound values, taken in left, top, right, bottom order,
 * and splits a Thickness back into those four doubles. Missing positions and values that
 * TryConvert cannot convert become zero, so a partly bound or malformed list still yields a usable
 * margin.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace VelnoLin.Presentation.Common.Converters
{
    public class DoublesToThicknessConverter : IMultiValueConverter
    {
        #region Convert
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double left, top, right, bottom;

            if (values == null || values == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // Each branch fills the positions in order and zeroes the rest. For example, values
            // {5, 10} give Thickness(5, 10, 0, 0).
            if (values.Length == 0)
            {
                left = 0.0;
                top = 0.0;
                right = 0.0;
                bottom = 0.0;
            }
            else if (values.Length == 1)
            {
                left = TryConvert(values[0], 0.0, culture);
                top = 0.0;
                right = 0.0;
                bottom = 0.0;
            }
            else if (values.Length == 2)
            {
                left = TryConvert(values[0], 0.0, culture);
                top = TryConvert(values[1], 0.0, culture);
                right = 0.0;
                bottom = 0.0;
            }
            else if (values.Length == 3)
            {
                left = TryConvert(values[0], 0.0, culture);
                top = TryConvert(values[1], 0.0, culture);
                right = TryConvert(values[2], 0.0, culture);
                bottom = 0.0;
            }
            else
            {
                // With four or more values, only the first four are used and any extras are
                // ignored.
                left = TryConvert(values[0], 0.0, culture);
                top = TryConvert(values[1], 0.0, culture);
                right = TryConvert(values[2], 0.0, culture);
                bottom = TryConvert(values[3], 0.0, culture);
            }

            return new Thickness(left, top, right, bottom);
        }
        #endregion    


        #region ConvertBack
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // A value that is not a Thickness gives UnsetValue for each of the four sources, so
            // none of them receives a value.
            if (value == null || value == DependencyProperty.UnsetValue || !(value is Thickness))
                return new object[] { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue, DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };

            Thickness t = (Thickness)value;

            return new object[] { t.Left, t.Top, t.Right, t.Bottom };
        }
        #endregion


        #region TryConvert
        /// <summary>
        /// Converts one value using the binding culture, which arrives as an object and is cast to
        /// IFormatProvider. For example, "abc" throws a FormatException, and defaultValue is
        /// returned instead.
        /// </summary>
        private static double TryConvert(object value, double defaultValue, object culture)
        {
            double val;

            // Only format, cast and overflow failures are caught here; any other exception
            // propagates to the caller.
            try
            {
                val = System.Convert.ToDouble(value, (IFormatProvider)culture);
            }
            catch (FormatException)
            {
                val = defaultValue;
            }
            catch (InvalidCastException)
            {
                val = defaultValue;
            }
            catch (OverflowException)
            {
                val = defaultValue;
            }

            return val;
        }
        #endregion        
    }
}
