/*
 * Converts between a double source and its text. Convert formats with an optional composite format
 * taken from the binding parameter. ConvertBack parses the text and clamps it into the optional
 * MinValue/MaxValue range set on the converter instance.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;


namespace VelnoLin.Presentation.Common.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToStringConverter : IValueConverter
    {
        #region Private Members
        private double? _minValue;
        private double? _maxValue;
        #endregion


        #region Public Propeprties
        public double? MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public double? MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }
        #endregion


        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            // The parameter is a composite format such as "{0:0.0} kg". No provider is passed, so
            // the current culture does the formatting.
            if (parameter != null && !String.IsNullOrWhiteSpace(parameter.ToString()))
                return String.Format(parameter.ToString(), value);

            // The default keeps two decimals, so 3.14159 shows as "3.14".
            return String.Format("{0:0.00}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            double doubleValue = 0.0;

            // Unparseable text returns DoNothing, which leaves the source value as it was.
            if (!double.TryParse(value.ToString(), out doubleValue))
                return Binding.DoNothing;

            // MaxValue is applied before MinValue, so the result is MinValue whenever MinValue
            // exceeds MaxValue. With a range of 0 to 10, "12.5" becomes 10.
            if (MaxValue != null)
                doubleValue = Math.Min(doubleValue, MaxValue.Value);

            if (MinValue != null)
                doubleValue = Math.Max(doubleValue, MinValue.Value);

            return doubleValue;
        }
        #endregion
    }
}
