/*
 * Maps a boolean to a vertical alignment and back, with the converter parameter listing the
 * alignments that stand for true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
	[ValueConversion(typeof(bool), typeof(VerticalAlignment))]
	public sealed class BooleanToVerticalAlignmentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			var castParameter = parameter as IEnumerable<VerticalAlignment>;
			if (!(value is bool) || null == castParameter)
			{
				return VerticalAlignment.Top;
			}

			var booleanValue = (bool)value;
			var list = castParameter.ToList();

			if (booleanValue)
			{
				// True returns the first listed alignment, or Top if the list is empty.
				return list.Any() ? list.First() : VerticalAlignment.Top;
			}

			// False takes the first enum value by numeric order that is neither listed nor Top;
			// parameter [Bottom] gives Center.
			var reverseBooleans = Enum.GetValues(typeof(VerticalAlignment)).Cast<VerticalAlignment>()
				.Where(item => !list.Contains(item) && ((int)item != (int)VerticalAlignment.Top)).ToList();

			return reverseBooleans.Any() ? reverseBooleans.First() : VerticalAlignment.Top;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var castParameter = parameter as IEnumerable<VerticalAlignment>;
			// A value that is not a VerticalAlignment, or a parameter that is not a
			// VerticalAlignment sequence, gives false.
			if (!(value is VerticalAlignment) || null == castParameter)
			{
				return false;
			}

			var horizontalAlignment = (VerticalAlignment)value;
			return castParameter.Contains(horizontalAlignment);
		}
	}
}
