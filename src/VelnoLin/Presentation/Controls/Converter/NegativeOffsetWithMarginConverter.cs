namespace VelnoLin.Presentation.Controls.Converter
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// Value Converter offsetting input
  /// </summary>
  [ValueConversion(typeof(double), typeof(double))]
  public class NegativeOffsetWithMarginConverter : IValueConverter
  {
    /// <summary>
    /// Convert input value and offset it with a certain margin
    /// </summary>
    /// <param name="value">
    /// Input
    /// <para>
    /// Input should be a valid value of type <see cref="double"/>.
    /// </para>
    /// </param>
    /// <param name="targetType">
    /// Destination type
    /// </param>
    /// <param name="parameter">
    /// Converter parameter
    /// <para>
    /// Parameter should be a valid value of type <see cref="double"/>.
    /// </para>
    /// </param>
    /// <param name="culture">
    /// Language information
    /// </param>
    /// <returns>
    /// Negated sum of input and margin parameter, rounded to whole numbers
    /// <para>
    /// Function returns a valid value of <see cref="double"/> type.
    /// </para>
    /// </returns>
    #nullable enable
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      // The margin defaults to zero before any check so later parsing always has a parameter to
      // read.
      if (parameter == null)
        parameter = 0d;

      if (value == null)
        return Binding.DoNothing;

      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      // Unparsable input yields 0, which negated and rounded stays 0.
      if (double.TryParse(value.ToString(), out var val) == false)
        return 0d;

      if (double.TryParse(parameter.ToString(), out var filter) == false)
        filter = 0d;

      // Example: value 10.4 with parameter 2 gives -(12.4), rounded to -12. Rounding uses banker's
      // rounding, so -12.5 becomes -12.
      return Math.Round(-1 * (filter + val), 0);
    }

    /// <summary>
    /// Reverse Convert input value and offset it with a certain margin
    /// </summary>
    /// <param name="value">
    /// Input
    /// <para>
    /// Input should be a valid value of type <see cref="double"/>.
    /// </para>
    /// </param>
    /// <param name="targetType">
    /// Destination type
    /// </param>
    /// <param name="parameter">
    /// Converter parameter
    /// <para>
    /// Parameter should be a valid value of type <see cref="double"/>.
    /// </para>
    /// </param>
    /// <param name="culture">
    /// Language information
    /// </param>
    /// <returns>
    /// Negated sum of input and margin parameter
    /// <para>
    /// Function returns a valid value of <see cref="double"/> type.
    /// </para>
    /// </returns>
    #nullable enable
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      if (parameter == null)
        parameter = 0d;

      if (value == null)
        return Binding.DoNothing;

      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      if (double.TryParse(value.ToString(), out var val) == false)
        return 0d;

      if (double.TryParse(parameter.ToString(), out var filter) == false)
        filter = 0d;

      // Example: value -12 with parameter 2 gives 10. There is no rounding here, and Convert's
      // rounding means a round trip may not return the original fractional value.
      return -1 * (val + filter);
    }
  }
}
