using System;
using System.Windows;
using System.Windows.Data;

namespace VelnoLin.Presentation.Common.Converters;

/// <summary>
/// Converts a <see cref="System.Windows.Visibility"/> value to <see cref="bool"/>.
/// </summary>
[ValueConversion(typeof(Visibility), typeof(bool))]
public class VisibilityToBoolConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="Visibility"/> value into <see cref="bool"/>.
    /// </summary>
    /// <param name="value">The <see cref="Visibility"/> value.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>A <see cref="bool"/> value of the <see cref="Visibility"/> value, true if visible, false otherwise.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return Binding.DoNothing;
        else if (value == DependencyProperty.UnsetValue)
            return Binding.DoNothing;
        else if (!Enum.TryParse<Visibility>(value.ToString(), out var visibility))
            return DependencyProperty.UnsetValue;
        else
            return visibility == Visibility.Visible;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return Binding.DoNothing;
        else if (value == DependencyProperty.UnsetValue)
            return Binding.DoNothing;
        else if (!bool.TryParse(value.ToString(), out var bValue))
            return DependencyProperty.UnsetValue;
        else if (!bValue)
            return Visibility.Collapsed;
        else
            return Visibility.Visible;
    }
}
