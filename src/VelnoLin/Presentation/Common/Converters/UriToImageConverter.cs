using System;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Converters;

/// <summary>
/// Converts a URI into a <see cref="BitmapImage"/> for the ui.
/// </summary>
[System.Windows.Data.ValueConversion(typeof(Uri), typeof(BitmapImage))]
public class UriToImageConverter : System.Windows.Data.IValueConverter
{
    /// <summary>
    /// Attempts to convert a <see cref="Uri"/> instance into a <see cref="BitmapImage"/>.
    /// </summary>
    /// <param name="value">The <see cref="Uri"/> instance.</param>
    /// <param name="targetType">The target type, <see cref="BitmapImage"/>.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>A bitmap representation of the URI value.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // DoNothing is returned for a null, non-Uri or unloadable value, so a failed load keeps
        // whatever image was shown before.
        object img = System.Windows.Data.Binding.DoNothing;
        var i = value as Uri;
        if (i != null)
        {
            try
            {
                BitmapImage localImg = new BitmapImage();
                // UriSource must be set between BeginInit and EndInit; EndInit starts the load and
                // throws on a bad source, which the catch absorbs.
                localImg.BeginInit();
                localImg.UriSource = i;
                localImg.EndInit();
                img = localImg;
            }
            catch (Exception)
            {
            }
        }

        return img;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return System.Windows.Data.Binding.DoNothing;
    }
}
