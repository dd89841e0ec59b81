namespace Evvovik.Api.Common.V2.Media
{
  using System.Windows.Media;

  /// <summary>
  /// <para>Describes the header information of a raster image.</para>
  /// </summary>
  public class RasterImageHeader
  {
    /// <summary>
    /// <para>Intantiates a new instance of <see cref="RasterImageHeader"/>.</para>
    /// </summary>
    public RasterImageHeader(
      int pixelWidth,
      int pixelHeight,
      PixelFormat format,
      int stride,
      double? physicalPixelSizeX,
      double? physicalPixelSizeY)
    {
      // Nothing is checked here, so the stride does not have to match width times format.
      this.PixelWidth = pixelWidth;
      this.PixelHeight = pixelHeight;
      this.Format = format;
      this.Stride = stride;
      // The physical sizes are nullable and stay null when the size is not known.
      this.PhysicalPixelSizeX = physicalPixelSizeX;
      this.PhysicalPixelSizeY = physicalPixelSizeY;
    }

    /// <summary>
    /// <para>Image width in pixels.</para>
    /// </summary>
    public int PixelWidth { get; private set; }

    /// <summary>
    /// <para>Image height in pixels.</para>
    /// </summary>
    public int PixelHeight { get; private set; }

    /// <summary>
    /// <para>Format of image pixels.</para>
    /// </summary>
    public PixelFormat Format { get; private set; }

    /// <summary>
    /// <para>Byte count of consecutive pixel rows.</para>
    /// <para>Often times, stride == pixelWidth * bitsPerPixel.</para>
    /// </summary>
    public int Stride { get; private set; }

    /// <summary>
    /// <para>Physical pixel size (physical size of the represented object) in X direction.</para>
    /// </summary>
    public double? PhysicalPixelSizeX { get; private set; }

    /// <summary>
    /// <para>Physical pixel size (physical size of the represented object) in Y direction.</para>
    /// </summary>
    public double? PhysicalPixelSizeY { get; private set; }
  }
}
