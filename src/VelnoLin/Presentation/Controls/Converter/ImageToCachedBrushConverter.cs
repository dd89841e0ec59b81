using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Controls.Converter
{
  /// <summary>
  /// Value Converter which converts an Image (via imagepath or ImageUri) to a CachedBrush. It prevents duplicate images being loaded into memory
  /// </summary>
  [ValueConversion(typeof(string), typeof(System.Windows.Media.Brush))]
  [ValueConversion(typeof(System.Uri), typeof(System.Windows.Media.Brush))]
  public class ImageToCachedBrushConverter : IValueConverter
  {
    /// <summary>
    /// Shared by every converter instance and keyed by the resolved Uri, so the same address loads
    /// its image only once for the process lifetime. Entries are never removed.
    /// </summary>
    public static readonly Dictionary<Uri, Brush> BrushCache = new();

    /// <summary>
    /// Convert image path or uri into a brush, caches it for run-time, so the image does not get loaded multiple times
    /// </summary>
    /// <param name="value">
    /// Input
    /// <para>
    /// Input should be an imagepath or <see cref="Uri"/>.
    /// </para>
    /// </param>
    /// <param name="targetType">
    /// Destination type
    /// </param>
    /// <param name="parameter">
    /// unused
    /// </param>
    /// <param name="culture">
    /// Language information
    /// </param>
    /// <returns>
    /// Cached brush showing the image
    /// <para>
    /// Function returns a value of <see cref="Brush"/> type, or null if the image could not be loaded.
    /// </para>
    /// </returns>
    #nullable enable
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      if (value == null)
        return Binding.DoNothing;

      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      Uri? uri = value as Uri;

      // Strings are parsed as relative or absolute so both plain paths and full addresses are
      // accepted; a string that fails to parse leaves uri null.
      if (uri == null && !string.IsNullOrEmpty(value.ToString()))
        Uri.TryCreate(value.ToString(), UriKind.RelativeOrAbsolute, out uri);

      // Null here, rather than DoNothing, clears the target brush for input that is not a usable
      // address.
      if (uri == null)
        return null;

      if (BrushCache.ContainsKey(uri))
        return BrushCache[uri];

      try
      {
        // Loading can throw for a missing or unreadable image; the catch below turns that into
        // null, and nothing is cached, so the next call tries again.
        BitmapImage? image = new(uri);

        // Freezing makes the image and brush read-only so one cached instance can be shared across
        // elements and threads.
        if (image.CanFreeze)
          image.Freeze();

        ImageBrush? brush = new(image) { Stretch = Stretch.Uniform };
        if (brush.CanFreeze)
          brush.Freeze();

        BrushCache.Add(uri, brush);
      }
      catch (Exception)
      {
        return null;
      }

      return BrushCache[uri];
    }

    /// <summary>
    /// Reverse convert currently unsupported
    /// </summary>
    /// <param name="value">
    /// unused
    /// </param>
    /// <param name="targetType">
    /// unused
    /// </param>
    /// <param name="parameter">
    /// unused
    /// </param>
    /// <param name="culture">
    /// unused
    /// </param>
    /// <returns>
    /// NotSupported Exception
    /// </returns>
    #nullable enable
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    #nullable restore
    {
      throw new NotSupportedException("Convert back not supported");
    }
  }
}
