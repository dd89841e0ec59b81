using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Common.Converters;

/// <summary>
/// Takes an image URI as a string and parses it into a WPF usable element type. <br/>
/// </summary>
/// <seealso cref="IValueConverter"/>
[ValueConversion(typeof(string), typeof(System.Windows.Controls.Image))]
public class PackUriToImageConverter : IValueConverter
{
    double iconWidthValue;

    double iconHeightValue;

    public double IconWidth { get => iconWidthValue; set => iconWidthValue = value; }

    public double IconHeight { get => iconHeightValue; set => iconHeightValue = value; }

    /// <summary>
    /// Initializes a PackUriToImageConverter plugin.
    /// </summary>
    public PackUriToImageConverter()
    {
        // Each new converter yields images 32 by 32 units until a binding or resource sets
        // IconWidth or IconHeight.
        IconHeight = IconWidth = 32;
    }

    /// <summary>
    /// Attempts to parse an image URI from a string.
    /// </summary>
    /// <param name="value">The string.</param>
    /// <param name="targetType">Not used.</param>
    /// <param name="parameter">Not used.</param>
    /// <param name="culture">Not used.</param>
    /// <returns>A converted type of <see cref="System.Windows.Controls.Image"/> from the string.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var r = value as string;
        if (r == null)
        {
            // A null or unset source leaves the target untouched, while any other non-string value
            // clears it with null.
            if ((value == null) || (value == System.Windows.DependencyProperty.UnsetValue))
                return System.Windows.Data.Binding.DoNothing;
            return null;
        }

        // An address that fails to parse or load gives null, so a bad address never throws into
        // the binding engine.
        try
        {
            BitmapImage localImg = new BitmapImage();
            localImg.BeginInit();
            // new Uri(string) without a kind needs an absolute address, such as a pack or file
            // address; a relative string throws and ends in the catch.
            localImg.UriSource = new Uri(r);
            localImg.EndInit();

            // A new Image element is created per conversion, because one WPF element can have only
            // one visual parent.
            var uiImg = new System.Windows.Controls.Image();
            uiImg.Source = localImg;
            // The size is read at conversion time, so changing IconWidth or IconHeight later only
            // affects images converted after that.
            uiImg.Height = IconHeight;
            uiImg.Width = IconWidth;
            return uiImg;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Not used.
    /// </summary>
    /// <param name="value">N/A</param>
    /// <param name="targetType">N/A</param>
    /// <param name="parameter">N/A</param>
    /// <param name="culture">N/A</param>
    /// <returns>Throw <see cref="System.NotSupportedException"/>.</returns>
    /// <exception cref="System.NotSupportedException">Always. This function cannot convert back into string.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new System.NotSupportedException();
    }
}
