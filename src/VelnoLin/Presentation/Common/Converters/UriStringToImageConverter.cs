using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Converters;

/// <summary>
/// Converts a URI as string into a <see cref="BitmapImage"/>.
/// </summary>
[ValueConversion(typeof(string), typeof(BitmapImage))]
public class UriStringToImageConverter : IValueConverter
{
    /// <summary>
    /// Parses an URI image string into WPF bitmap image.
    /// </summary>
    /// <param name="value">The <see cref="string"/> instance of an URI.</param>
    /// <param name="targetType">The target type (should be a <see cref="BitmapImage"/>).</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">For internal parsing.</param>
    /// <returns>A proper instance of <see cref="BitmapImage"/>.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        object img = System.Windows.Data.Binding.DoNothing;
        var i = value as string;
        // Null and empty strings skip parsing and fall through to DoNothing, keeping the target's
        // current value.
        if (!string.IsNullOrEmpty(i))
        {
            try
            {
                // Loading is delegated so string and Uri sources share one bitmap path; that
                // converter swallows its own load errors and returns DoNothing.
                UriToImageConverter converter = new();

                // A string that is not an absolute address throws here and is caught, leaving the
                // target unchanged.
                Uri uri = new(i);
                return converter.Convert(uri, targetType, parameter, culture);
            }
            catch (Exception)
            {
            }
        }

        return img;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return System.Windows.Data.Binding.DoNothing;
    }
}
