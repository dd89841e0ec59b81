/*
 * Converts between a Sex value and a per-option bool, with the converter parameter naming the
 * option ("Male", "Female" or "Unknown"), so one bound Sex property can drive a separate checkable
 * control for each value and be set back from whichever control gets checked.
 */
namespace VelnoLin.Presentation.Common.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using VelnoLin.Tools;

    [ValueConversion(typeof(Sex), typeof(bool))]
    public class SexBoolConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Each read creates a new converter rather than returning a shared instance.
        /// </summary>
        public static SexBoolConverter Instance
        {
            get { return new SexBoolConverter(); }
        }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || !(value is Sex))
            {
                // required so combobox.Text will be correct binded on startup
                return Binding.DoNothing;
            }

            var sexValue = (Sex)value;

            // The parameter must be non-null, as ToString is called on it; for example parameter
            // "Female" gives true for Sex.Female and false for Sex.Male.
            if (parameter.ToString() == "Male" && sexValue == Sex.Male)
            {
                return true;
            }

            if (parameter.ToString() == "Female" && sexValue == Sex.Female)
            {
                return true;
            }

            if (parameter.ToString() == "Unknown" && sexValue == Sex.Unknown)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // Any value that is not a bool also ends up null here and so maps to Unknown.
            bool? check = value as bool?;

            if (check == null)
            {
                // workaround to disable unselecting the last selected check
                return Sex.Unknown;
            }

            if ((bool)check && parameter.ToString() == "Unknown")
            {
                return Sex.Unknown;
            }

            if ((bool)check && parameter.ToString() == "Male")
            {
                return Sex.Male;
            }

            if ((bool)check && parameter.ToString() == "Female")
            {
                return Sex.Female;
            }

            // Reached for a false value or for a parameter that names none of the three options.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
