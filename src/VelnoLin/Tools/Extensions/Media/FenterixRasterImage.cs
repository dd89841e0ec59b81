using System;
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <inheritdoc/>
    public class FenterixRasterImage : IFenterixRasterImage, IDisposable
    {
        private readonly RasterImageHeader _header;
        private byte[] _pixelData;
        private readonly ValueWithFallback<double> _pixelSizeX;
        private readonly ValueWithFallback<double> _pixelSizeY;
        private readonly Rect _extent;

        /// <summary>
        /// Constructor for initialization with dynamically generated pixel data
        /// </summary>
        /// <param name="header">Layout information of <see cref="RasterImageHeader"/></param>
        public FenterixRasterImage(RasterImageHeader header)
        {
            Assertion.IsTrue(header.PixelWidth > 0, "header.PixelWidth must be > 0");
            Assertion.IsTrue(header.PixelHeight > 0, "header.PixelHeight must be > 0");
            // The stride must hold every bit of a row, rounded up to whole bytes: 10 pixels at 4
            // bits need at least (40 + 7) / 8 = 5 bytes.
            Assertion.IsTrue(header.Stride >= (header.PixelWidth * header.Format.BitsPerPixel + 7) / 8, $"Stride of provided header is {header.Stride}, but header width and bitsPerPixel imply that stride must be larger.");
            _header = header;
            // Fresh buffer of exactly PixelHeight * Stride bytes, all zero.
            _pixelData = new byte[Header.PixelHeight * Header.Stride];
            // A missing physical size falls back to 1, so world units then equal pixels.
            _pixelSizeX = header.PhysicalPixelSizeX.FromNullable(1);
            _pixelSizeY = header.PhysicalPixelSizeY.FromNullable(1);
            var width = PixelSizeX.Value * Header.PixelWidth;
            var height = PixelSizeY.Value * Header.PixelHeight;

            // The extent is centred on the origin. For 200 x 100 pixels of size 0.5 it spans x
            // -50..50 and y -25..25.
            _extent = new Rect(-(width / 2), -(height / 2), width, height);
        }

        /// <summary>
        /// Constructor for header with initialized pixel data
        /// </summary>
        /// <param name="header">Layout information of <see cref="RasterImageHeader"/></param>
        /// <param name="pixelData">Array of <see cref="byte"/>s with length = <paramref name="header"/> see cref="RasterImageHeader.Stride"/> * <paramref name="header"/> <see cref="RasterImageHeader.PixelHeight"/></param>
        public FenterixRasterImage(RasterImageHeader header, byte[] pixelData)
        {
            Assertion.IsTrue(header.PixelWidth > 0, "header.PixelWidth must be > 0");
            Assertion.IsTrue(header.PixelHeight > 0, "header.PixelHeight must be > 0");
            Assertion.IsTrue(header.Stride >= (header.PixelWidth * header.Format.BitsPerPixel + 7) / 8, $"Stride of provided header is {header.Stride}, but header width and bitsPerPixel imply that stride must be larger.");
            // Longer buffers are accepted; only the first PixelHeight * Stride bytes are addressed
            // through the header.
            Assertion.IsTrue(header.PixelHeight * header.Stride <= pixelData.Length, $"Size of provided pixel data is {pixelData.Length}, but header data implies that it should be {header.PixelHeight * header.Stride}");
            _header = header;
            // The caller's array is kept, not copied, so later changes to it show up in this
            // image.
            _pixelData = pixelData;
            _pixelSizeX = header.PhysicalPixelSizeX.FromNullable(1);
            _pixelSizeY = header.PhysicalPixelSizeY.FromNullable(1);
            var width = PixelSizeX.Value * Header.PixelWidth;
            var height = PixelSizeY.Value * Header.PixelHeight;

            _extent = new Rect(-(width / 2), -(height / 2), width, height);
        }

        /// <inheritdoc/>
        public RasterImageHeader Header => _header;

        /// <inheritdoc/>
        public byte[] PixelData => _pixelData;

        /// <inheritdoc/>
        public ValueWithFallback<double> PixelSizeX => _pixelSizeX;

        /// <inheritdoc/>
        public ValueWithFallback<double> PixelSizeY => _pixelSizeY;

        /// <inheritdoc/>
        public Rect Extent => _extent;

        /// <inheritdoc/>
        public IFenterixRasterImage Copy()
        {
            var newData = new byte[PixelData.Length];
            // Copies the whole buffer, including any bytes beyond PixelHeight * Stride, so the
            // copy never shares storage with this image.
            Array.Copy(PixelData, newData, newData.Length);
            return new FenterixRasterImage(Header, newData);
        }

        /// <inheritdoc/>
        public bool IsValidPosition(double x, double y)
        {
            return TryCalcPixelIndex(x, y, out _);
        }

        /// <inheritdoc/>
        /// <exception cref="FenterixInvalidArgumentException"></exception>
        public int GetPixelIndex(double x, double y)
        {
            if (!TryCalcPixelIndex(x, y, out var index))
                throw new FenterixInvalidArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Pixel Coordinates {0}, {1} are out of range.", x, y));

            return index;
        }

        /// <inheritdoc/>
        public Pixel GetPixel(double x, double y)
        {
            var index = GetPixelIndex(x, y);
            var format = Header.Format;
            // Integer division, so formats with fewer than 8 bits per pixel give a size of 0 and
            // an empty pixel.
            var elemSize = format.BitsPerPixel / 8;
            var data = new byte[elemSize];
            Array.Copy(PixelData, index, data, 0, elemSize);
            return new Pixel(Header.Format, data);
        }

        /// <inheritdoc/>
        private bool TryCalcPixelIndex(double x, double y, out int index)
        {
            /*
                       x
                    -width/2         
                        -           +width/2
                        |                  |
                        |                  |
                        |                  |
                        |        -----     | -height/2
                        |        |   |     |
                        |        -----     |       y
                        |                  |  +height/2
                        |                  |
                        |                  |
                        |                  |
                        -                  -

                    convert x to pixel coordinates from the left side of the image (0...maxWidth)
                    convert y to pixel coordinates from the top side of the image (0...maxHeight)
            */

            // values represent the fractional value of the pixel where the x, y value falls into
            var fx = x / PixelSizeX.Value + Header.PixelWidth / 2.0;
            // Image y grows upward while pixel rows grow downward, so y is negated. With
            // PixelHeight 100 and pixel size 1, y = 50 gives row 0 and y = -49.5 gives row 99.5.
            var fy = -y / PixelSizeY.Value + Header.PixelHeight / 2.0;

            // to correctly interpret positions right on borders between pixels an offset has to be introduced
            // NOTE: This has some (limiting) implications: Basically it means, that in case, fx happens to be 
            // Header.PixelWidth and fy happens to be Header.PixelHeight or 0 (edge cases where the position falls on a border 
            // between pixels) that these positions are not detected as overflows, which is technically incorrect. 
            // On the other hand side, this will not cause trouble in real-world applications, since we are not 
            // dealing with lines with zero width and eg. lines are typically not displayed on the very edges of raster images. 
            // If this should ever change, additional checks or even a change of the pixel position encoding would be required
            var cx = fx.AlmostEqual((float)Header.PixelWidth) // to correctly display values on the very edge
            ? Header.PixelWidth - 1
            : (int)fx;
            // A position exactly on the bottom or right border lands in the last row or column
            // instead of one past it. The comparison uses AlmostEqual against a float, so values
            // just below the border count too.
            var cy = fy.AlmostEqual((float)Header.PixelHeight) // to correctly display values on the very edge
                ? Header.PixelHeight - 1
                : (int)fy;

            // Check on negative values are still necessary due to rounding errors when casting to int.
            if (cx < 0 || cy < 0 || cx >= Header.PixelWidth || cy >= Header.PixelHeight)
            {
                // The index is meaningless when false is returned; callers must check the result
                // first.
                index = 0;
                return false;
            }

            var format = Header.Format;
            // The column offset is taken from the bit position, so formats with fewer than 8 bits
            // per pixel address the byte holding the pixel.
            // Rows are Stride bytes apart, which may be more than the pixel bytes in a row. With 3
            // bytes per pixel and stride 12, pixel (2, 1) starts at 2*3 + 1*12 = 18.
            index = cx * format.BitsPerPixel / 8 + cy * Header.Stride;
            return true;
        }

        // Zombie pattern begin
        private bool _disposed;

        /// <summary>
        /// Nulls the pixel data bytes
        /// </summary>
        /// <param name="disposing"> should dispose managed resources </param>
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // After disposal PixelData is null, so reads and copies that touch it fail. Calling
            // Dispose again does nothing.
            _pixelData = null;
            _disposed = true;
        }
        /// <summary>
        /// Nulls the pixel data by calling <see cref="Dispose(bool)"/>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer here, so this only stops one declared in a derived type.
            GC.SuppressFinalize(this);
        }
        // Zombie pattern end

    }
}
