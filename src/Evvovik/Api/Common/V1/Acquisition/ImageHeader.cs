/*
 * Immutable pixel layout of an image, whose stride defaults to the packed row size in bytes when
 * none is given.
 */
using System.Windows.Media;

namespace Evvovik.Api.Common.V1.Acquisition
{
  public class ImageHeader
  {
    public ImageHeader(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, int? stride = null)
    {
      this.PixelWidth = pixelWidth;
      this.PixelHeight = pixelHeight;
      this.PixelFormat = pixelFormat;
      // Rounds bits up to whole bytes. For example, 10 pixels at 12 bits each gives (120 + 7) / 8
      // = 15 bytes per row. An explicit stride, such as one for padded rows, wins.
      this.Stride = stride ?? ((pixelWidth * pixelFormat.BitsPerPixel + 7) / 8);
    }

    public int PixelWidth { get; private set; }
    public int PixelHeight { get; private set; }
    public PixelFormat PixelFormat { get; private set; }
    public int Stride { get; private set; }
  }
}
