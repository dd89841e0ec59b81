/*
 * Formats a DateTime as a string using a format string passed as the converter parameter, and
 * parses strings back to DateTime, returning an empty string or null instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
	[ValueConversion(typeof(DateTime), typeof(string))]
	public sealed class DateTimeToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be exactly DateTime and the target exactly string; an invalid format
			// throws inside ToString and is caught below.
			if (value == null || typeof(DateTime) != value.GetType() || typeof(string) != targetType || !(parameter is string))
			{
				return string.Empty;
			}
			var dateTime = (DateTime)value;
			var dateTimeString = (string)parameter;

			try
			{
				return culture == null ? dateTime.ToString(dateTimeString) : dateTime.ToString(dateTimeString, culture);
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A nullable DateTime target type fails this check and yields null.
			if (value == null || typeof(string) != value.GetType() || typeof(DateTime) != targetType)
			{
				return null;
			}

			var stringValue = (string)value;

			if (string.IsNullOrWhiteSpace(stringValue))
			{
				return null;
			}

			try
			{
				return culture == null ? System.Convert.ToDateTime(stringValue) : System.Convert.ToDateTime(stringValue, culture);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
