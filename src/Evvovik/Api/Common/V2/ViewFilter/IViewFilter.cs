using System;
using System.Windows;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.ViewFilter
{
  /// <summary>
  /// A filter that a module adds to the view filters of 2D images. Process writes the filtered
  /// pixels of input into output, both laid out as header describes; output starts as a copy of
  /// input. The parameters are kept as text so that a saved view can restore them.
  /// </summary>
  public interface IViewFilter
  {
    FilterDisplayInfo GetDisplayInfo();

    void Process(ImageHeader header, byte[] input, byte[] output);

    string GetFilterParameters();

    void Restore(string filterParameters);
  }

  /// <summary>
  /// A view filter with its own controls in the filter panel.
  /// </summary>
  public interface IViewFilterWithWidget : IViewFilter
  {
    UIElement CreateUi(IControlFactory controlFactory);
  }

  /// <summary>
  /// Handed to each new filter; a filter calls it when its parameters change so that the image is
  /// filtered again.
  /// </summary>
  public interface IFilterUpdater
  {
    void InvalidateFilter();
  }

  /// <summary>
  /// How a filter is shown in the filter list.
  /// </summary>
  public class FilterDisplayInfo
  {
    public FilterDisplayInfo(string displayName)
    {
      this.DisplayName = displayName;
    }

    public string DisplayName { get; private set; }
  }

  /// <summary>
  /// A view filter by its key and the factory that makes an instance for an updater.
  /// </summary>
  public class FilterRegistrationInfo
  {
    public FilterRegistrationInfo(string filterKey, Func<IFilterUpdater, IViewFilter> filterFactoryWithParams)
    {
      this.FilterKey = filterKey;
      this.FilterFactoryWithParams = filterFactoryWithParams;
    }

    public string FilterKey { get; private set; }
    public Func<IFilterUpdater, IViewFilter> FilterFactoryWithParams { get; private set; }
  }

  public interface IViewFilterRegistrar
  {
    System.Collections.Generic.IReadOnlyCollection<FilterRegistrationInfo> FilterInfos { get; }

    /// <summary>
    /// The filter enters the view filters when the modules are started.
    /// </summary>
    void RegisterFilter(FilterRegistrationInfo filterInfo);
  }

  /// <summary>
  /// The layout of the pixels a view filter gets: Stride bytes a row, Height rows of Width pixels
  /// in Format, gray values up to MaxGrayValue.
  /// </summary>
  public class ImageHeader
  {
    public ImageHeader(int stride, int width, int height, PixelColorFormat format, int maxGrayValue)
    {
      this.Stride = stride;
      this.Width = width;
      this.Height = height;
      this.Format = format;
      this.MaxGrayValue = maxGrayValue;
    }

    public int Stride { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public PixelColorFormat Format { get; private set; }
    public int MaxGrayValue { get; private set; }
  }

  public enum PixelColorFormat
  {
    BlackWhite,
    Gray2,
    Gray4,
    Gray8,
    Gray16,
    Indexed1,
    Indexed2,
    Indexed4,
    Indexed8,
    Rgb24,
    Bgr24,
    Bgr32,
    Bgra32,
    Rgb48,
    Rgba64,
    Pbgra32
  }
}
