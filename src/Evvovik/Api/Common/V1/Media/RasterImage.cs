namespace Evvovik.Api.Common.V1.Media
{
  using System;

  /// <summary>
  /// <para>Represents a raster image with pixel-wise access.</para>
  /// <para>Typically (but not mandatory), public users should retrieve RasterImages by calling
  /// <see cref="IRasterImageMediaSummary.Load"/>.</para>
  /// </summary>

  public class RasterImage
  {
    /// <summary>
    /// Position checks, index lookup and pixel access are all delegated to functions supplied by
    /// the creator. This class stores them and forwards calls to them.
    /// </summary>
    private readonly Func<double, double, bool> _isValidPosition;
    private readonly Func<double, double, int> _getPixelIndex;
    private readonly Func<double, double, Pixel> _getPixel;

    /// <summary>
    /// <para>Intantiates a new instance of <see cref="RasterImage"/>.</para>
    /// </summary>
    public RasterImage(
      Func<double, double, bool> isValidPosition,
      Func<double, double, int> getPixelIndex,
      Func<double, double, Pixel> getPixel,
      RasterImageHeader header,
      byte[] pixelData,
      double pixelSizeX,
      double pixelSizeY)
    {
      // None of the delegates is null-checked, so a null delegate only fails when the matching
      // method is called.
      this._isValidPosition = isValidPosition;
      this._getPixelIndex = getPixelIndex;
      this._getPixel = getPixel;

      this.Header = header;
      // The buffer is kept as given, so changes made through PixelData reach the same array the
      // creator holds.
      this.PixelData = pixelData;
      this.PixelSizeX = pixelSizeX;
      this.PixelSizeY = pixelSizeY;
    }

    /// <summary>
    /// <para>Image header.</para>
    /// </summary>
    public RasterImageHeader Header { get; private set; }

    /// <summary>
    /// <para>Raw pixel data.</para>
    /// <para>An implicit contract should be respected when modifying the pixel data:
    /// The new value should contain data that fits in the range defined by <see cref="RasterImageHeader.Format"/>. 
    /// This may for example be optimizes for non-negative values when using 32bppArgb.</para>
    /// <para>Pixel data is negative for monochromatic systems.</para>
    /// </summary>
    public byte[] PixelData { get; private set; }

    /// <summary>
    /// <para>Normalized distance (within range [0.0...1.0]) between two
    /// pixels in X direction.</para>
    /// </summary>
    public double PixelSizeX { get; private set; }

    /// <summary>
    /// <para>Normalized distance (within range [0.0...1.0]) between two
    /// pixels in Y direction.</para>
    /// </summary>
    public double PixelSizeY { get; private set; }

    /// <summary>
    /// <para>Check whether a location in the image exists.</para>
    /// </summary>
    /// <param name="x"><para>Normalized X coordinate [0.0...1.0].</para></param>
    /// <param name="y"><para>Normalized Y coordinate [0.0...1.0].</para></param>
    public bool IsValidPosition(double x, double y)
    {
      // Coordinates are normalized, so the result depends entirely on the supplied function.
      return this._isValidPosition(x, y);
    }

    /// <summary>
    /// <para>Returns the array index of the <see cref="PixelData"/> byte buffer
    /// for a given position.</para>
    /// </summary>
    /// <param name="x"><para>Normalized X coordinate [0.0...1.0].</para></param>
    /// <param name="y"><para>Normalized Y coordinate [0.0...1.0].</para></param>
    /// <returns><para>Pixel buffer index.</para></returns>
    public int GetPixelIndex(double x, double y)
    {
      // The returned index is an offset into PixelData. How it relates to Stride and format is
      // defined by the supplied function.
      return this._getPixelIndex(x, y);
    }

    /// <summary>
    /// <para>Returns a pixel for a given position.</para>
    /// </summary>
    /// <param name="x"><para>Normalized X coordinate [0.0...1.0].</para></param>
    /// <param name="y"><para>Normalized Y coordinate [0.0...1.0].</para></param>
    /// <returns><para><see cref="Pixel"/> colour and pixel buffer information.</para></returns>
    public Pixel GetPixel(double x, double y)
    {
      return this._getPixel(x, y);
    }
  }
}
