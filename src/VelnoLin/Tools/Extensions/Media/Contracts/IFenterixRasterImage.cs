/*
 * Disposable raster image with header, raw pixel bytes and pixel sizes with fallbacks, plus
 * copying and pixel lookup at double coordinates.
 */
namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    using System;
    using Types;

    public interface IFenterixRasterImage : IDisposable
    {
        RasterImageHeader Header { get; }

        byte[] PixelData { get; }

        ValueWithFallback<double> PixelSizeX { get; }

        ValueWithFallback<double> PixelSizeY { get; }

        IFenterixRasterImage Copy();

        bool IsValidPosition(double x, double y);

        int GetPixelIndex(double x, double y);

        Pixel GetPixel(double x, double y);
    }
}
