/*
 * Maps a boolean to a horizontal alignment and back, with the binding's converter parameter
 * listing the alignments that stand for true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
	[ValueConversion(typeof(bool), typeof(HorizontalAlignment))]
	public sealed class BooleanToHorizontalAlignmentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var castParameter = parameter as IEnumerable<HorizontalAlignment>;
			if (!(value is bool) || null == castParameter)
			{
				return HorizontalAlignment.Left;
			}

			var booleanValue = (bool)value;
			var list = castParameter.ToList();

			if (booleanValue)
			{
				return list.Any() ? list.First() : HorizontalAlignment.Left;
			}

			// False picks the first enum value, in numeric order, that is neither in the list nor
			// Left; for parameter [Right] that is Center, and if every other value is listed, Left
			// is returned.
			var reverseBooleans = Enum.GetValues(typeof(HorizontalAlignment)).Cast<HorizontalAlignment>()
			 .Where(item => !list.Contains(item) && ((int) item != (int) HorizontalAlignment.Left)).ToList();

			return reverseBooleans.Any() ? reverseBooleans.First() : HorizontalAlignment.Left;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var castParameter = parameter as IEnumerable<HorizontalAlignment>;
			if (!(value is HorizontalAlignment) || null == castParameter)
			{
				return false;
			}

			var horizontalAlignment = (HorizontalAlignment)value;
			// True whenever the alignment is anywhere in the parameter list, so each listed
			// alignment maps back to true, not only the first.
			return castParameter.Contains(horizontalAlignment);
		}
	}
}
