/*
 * Converts between an enum property and a bool for a radio-style button whose ConverterParameter
 * names one enum member. Convert says whether the bound value is that member, and ConvertBack
 * turns a checked button into that member.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.RawDataEraser.Client.Converter
{
	public class DeleteFrequencyToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var encodedName = parameter as string;

			if (encodedName == null)
				return DependencyProperty.UnsetValue;

			if (value == null)
				return DependencyProperty.UnsetValue;

			if (!value.GetType().IsEnum)
				return DependencyProperty.UnsetValue;

			// Member names are matched case-sensitively, so an unknown or misspelled parameter
			// gives UnsetValue instead of letting Enum.Parse throw.
			if (!Enum.IsDefined(value.GetType(), encodedName))
				return DependencyProperty.UnsetValue;

			return Enum.Parse(value.GetType(), encodedName).Equals(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var encodedName = parameter as string;

			// An unchecked button leaves the value alone; a checked one selects the parameter's
			// member.
			if (false.Equals(value))
				return Binding.DoNothing;

			// targetType is the bound source property's enum type.
			if (encodedName != null)
				return Enum.Parse(targetType, encodedName);

			return DependencyProperty.UnsetValue;
		}
	}
}
