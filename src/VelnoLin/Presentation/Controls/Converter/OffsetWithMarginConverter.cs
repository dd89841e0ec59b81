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
  public class OffsetWithMarginConverter : IValueConverter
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
    /// Added result of input and margin parameter
    /// <para>
    /// Function returns a valid value of <see cref="double"/> type.
    /// </para>
    /// </returns>
    #nullable enable
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      // An unset source means the binding has no value yet, so the target keeps its current value
      // instead of receiving a default.
      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      // A missing margin counts as zero, so a binding without a converter parameter passes the
      // input through unchanged.
      if (parameter == null)
        parameter = 0d;

      if (value == null)
        return Binding.DoNothing;

      // Input that does not parse as a number yields 0 rather than leaving the target unchanged;
      // parsing uses the current thread culture, not the culture argument.
      if (double.TryParse(value.ToString(), out var val) == false)
        return 0d;

      // An unparsable margin falls back to zero instead of failing the whole conversion.
      if (double.TryParse(parameter.ToString(), out var filter) == false)
        filter = 0d;

      // Example: value 120 with parameter 8 gives 128; ConvertBack turns 128 back into 120.
      return filter + val;
    }

    /// <summary>
    /// Reverse conert input value and offset it with a certain margin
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
    /// Added reverse result of input and margin parameter
    /// <para>
    /// Function returns a valid value of <see cref="double"/> type.
    /// </para>
    /// </returns>
    #nullable enable
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      if (parameter == null)
        parameter = 0d;

      if (value == null)
        return Binding.DoNothing;

      if (double.TryParse(value.ToString(), out var val) == false)
        return 0d;

      if (double.TryParse(parameter.ToString(), out var filter) == false)
        filter = 0d;

      // Subtracting the margin makes this the exact inverse of Convert for the same parameter.
      return val - filter;
    }
  }
}
