/*
 * Converts a bool into a list selection mode: true gives Extended, while false, null or any
 * non-bool gives Single. The conversion is one-way, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace VelnoLin.Presentation.Controls.OpenDialog.Converter
{
	public class MultiSelectionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool)
			{
				return (bool)value ? SelectionMode.Extended : SelectionMode.Single;
			}
			return SelectionMode.Single;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
