using System.Windows.Media;

namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// <para>Represents a pixel in a <see cref="RasterImage"/>.</para>
  /// </summary>
  public class Pixel
  {
    /// <summary>
    /// <para>Intantiates a new instance of <see cref="Pixel"/>.</para>
    /// </summary>
    /// <param name="colorFormat"><para><see cref="PixelFormat"/> of pixel.</para></param>
    /// <param name="pixelData"><para>Binary pixel data.</para></param>
    public Pixel(PixelFormat colorFormat, byte[] pixelData)
    {
      // The pixel bytes are stored by reference and are not copied or checked against the format.
      this.ColorFormat = colorFormat;
      this.PixelData = pixelData;
    }

    /// <summary>
    /// <para><see cref="PixelFormat"/> of pixel.</para>
    /// </summary>
    public PixelFormat ColorFormat { get; private set; }

    /// <summary>
    /// <para>Binary pixel data.</para>
    /// </summary>
		public byte[] PixelData { get; private set; }
  }
}
