using System.Windows;
using System.Windows.Media;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Immutable description of a 2D raster: pixel dimensions, pixel format, row stride in bytes
    /// and optional physical pixel size. All values are fixed at construction.
    /// </summary>
    public class RasterImageHeader
    {
        private readonly int _pixelWidth;
        private readonly int _pixelHeight;
        private readonly PixelFormat _format;
        private readonly int _stride;
        private readonly double? _physicalPixelSizeX;
        private readonly double? _physicalPixelSizeY;

        public int PixelWidth { get { return _pixelWidth; } }
        public int PixelHeight { get { return _pixelHeight; } }
        public Size PixelSize { get { return new Size(_pixelWidth, _pixelHeight); } }
        public PixelFormat Format { get { return _format; } }
        public int Stride { get { return _stride; } }
        /// <summary>
        /// In millimeter, i.e. is missing if physical pixel size is unknown.
        /// </summary>
        public double? PhysicalPixelSizeX { get { return _physicalPixelSizeX; } }
        /// <summary>
        /// In millimeter, i.e. is missing if physical pixel size is unknown.
        /// </summary>
        public double? PhysicalPixelSizeY { get { return _physicalPixelSizeY; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pixelWidth">Width of the bitmap, in device independent pixels</param>
        /// <param name="pixelHeight">Height of the bitmap, in device independent pixels</param>
        /// <param name="physicalPixelSizeX">[MilliMeter] The pixel size that the image is intended for, must be greater than zero. Omit if ambiguous, e.g. for stacks of slices.</param>
        /// <param name="physicalPixelSizeY">[MilliMeter] The pixel size that the image is intended for, must be greater than zero. Omit if ambiguous, e.g. for stacks of slices.</param>
        /// <param name="format">The PixelFormat of the bitmap</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, double? physicalPixelSizeX, double? physicalPixelSizeY)
        {
            // Zero or negative sizes are rejected so that null stays the only way to express an
            // unknown physical size.
            Assertion.IsTrue(!physicalPixelSizeX.HasValue || physicalPixelSizeX > 0d,
                             "PhysicalPixelSizeX cannot be set <= 0, use null to indicate missing information");
            Assertion.IsTrue(!physicalPixelSizeY.HasValue || physicalPixelSizeY > 0d,
                             "PhysicalPixelSizeY cannot be set <= 0, use null to indicate missing information");

            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _format = format;
            _physicalPixelSizeX = physicalPixelSizeX;
            _physicalPixelSizeY = physicalPixelSizeY;

            // Stride is the minimum bytes per row, rounding partial bytes up: 10 pixels at 1 bit
            // per pixel gives (10 + 7) / 8 = 2 bytes, and 3 pixels at 24 bits gives (72 + 7) / 8 =
            // 9 bytes. No padding to a 4-byte boundary is added.
            _stride = (pixelWidth * format.BitsPerPixel + 7) / 8;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pixelWidth">Width of the bitmap, in device independent pixels</param>
        /// <param name="pixelHeight">Height of the bitmap, in device independent pixels</param>
        /// <param name="physicalPixelSizeX">[MilliMeter] The pixel size that the image is intended for, must be greater than zero. Omit if ambiguous, e.g. for stacks of slices.</param>
        /// <param name="physicalPixelSizeY">[MilliMeter] The pixel size that the image is intended for, must be greater than zero. Omit if ambiguous, e.g. for stacks of slices.</param>
        /// <param name="format">The PixelFormat of the bitmap</param>
        /// <param name="stride">The stride in bytes of this image. This must be sufficiently large for the width and bits per pixel of this image. Only larger stride is allowed as additional buffer space.</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, double? physicalPixelSizeX,
                                 double? physicalPixelSizeY, int stride)
        {
            Assertion.IsTrue(!physicalPixelSizeX.HasValue || physicalPixelSizeX > 0d,
                             "PhysicalPixelSizeX cannot be set <= 0, use null to indicate missing information");
            Assertion.IsTrue(!physicalPixelSizeY.HasValue || physicalPixelSizeY > 0d,
                             "PhysicalPixelSizeY cannot be set <= 0, use null to indicate missing information");

            // A caller-supplied stride may include extra padding per row but can never be smaller
            // than the packed row size computed the same way as in the other constructor.
            Assertion.IsTrue(
                stride >= (((pixelWidth * format.BitsPerPixel) + 7) / 8),
                $"Stride of provided header is {stride}, but header width and bitsPerPixel imply that stride must be larger.");

            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _format = format;
            _physicalPixelSizeX = physicalPixelSizeX;
            _physicalPixelSizeY = physicalPixelSizeY;
            // The given stride is kept as is, so row offsets for this header use it rather than
            // the packed width.
            _stride = stride;
        }
    }
}
