using System;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Header for any two-dimensional raster image data
    /// </summary>
    public class RasterImageHeader
    {
        private readonly int _pixelWidth; // the pixel width of the image
        private readonly int _pixelHeight; // the pixel height of the image
        private readonly PixelFormat _format; // Image PixelFormat
        private readonly int _stride; // the stride of the image

        private readonly double? _physicalPixelSizeX; // the physical pixel size in mm in xdir if available (null otherwise)
        private readonly double? _physicalPixelSizeY; // the physical pixel size in mm in ydir if available (null otherwise)

        #region Public Members

        #region Properties

        public int PixelWidth
        {
            get { return _pixelWidth; }
        }

        public int PixelHeight
        {
            get { return _pixelHeight; }
        }

        public PixelFormat Format
        {
            get { return _format; }
        }

         public int Stride
        {
            get { return _stride; }
        }

        public double? PhysicalPixelSizeX
        {
            get { return _physicalPixelSizeX; }
        }

        /// <summary>
        /// Falls back to 1 when no physical size is known, so Extent is then measured in pixels.
        /// </summary>
        public double PixelSizeX
        {
            get { return _physicalPixelSizeX ?? 1; }
        }

        public double? PhysicalPixelSizeY
        {
            get { return _physicalPixelSizeY; }
        }

        public double PixelSizeY
        {
            get { return _physicalPixelSizeY ?? 1; }
        }

        /// <summary>
        /// Centred on the origin: 100 px at 0.2 mm gives width 20 mm, spanning -10 to +10.
        /// </summary>
        public Rect Extent
        {
            get
            {
                double widthMm = PixelSizeX*PixelWidth;
                double heightMm = PixelSizeY*PixelHeight;
                return new Rect(-widthMm/2, -heightMm/2, widthMm, heightMm);
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new image header
        /// </summary>
        /// <param name="pixelWidth">image width in pixels</param>
        /// <param name="pixelHeight">image height in pixels</param>
        /// <param name="format">pixel format</param>
        /// <param name="physicalPixelSizeX">physical size of pixel or Null</param>
        /// <param name="physicalPixelSizeY">physical size of pixel or Null</param>
        /// <param name="stride"> bytes stride</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, double? physicalPixelSizeX, double? physicalPixelSizeY, int stride)
        {
            // Null, not zero, marks missing physical size; zero would collapse Extent.
            Assertion.Assert((physicalPixelSizeX == null || physicalPixelSizeX > 0d), "PhysicalPixelSizeX cannot be set <= 0, use null to indicate missing information");
            Assertion.Assert((physicalPixelSizeY == null || physicalPixelSizeY > 0d), "PhysicalPixelSizeY cannot be set <= 0, use null to indicate missing information");
            // Minimum stride rounds bits up to whole bytes: width 3 at 24 bpp needs (72+7)/8 = 9;
            // width 5 at 1 bpp needs (5+7)/8 = 1. Larger strides allow row padding.
            Assertion.Assert((stride >= (pixelWidth * format.BitsPerPixel + 7) / 8), "Stride of provided header is " + stride + ", but header width and bitsPerPixel imply that stride must be larger.");
            
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _format = format;
            _physicalPixelSizeX = physicalPixelSizeX;
            _physicalPixelSizeY = physicalPixelSizeY;
            _stride = stride;
        }

        /// <summary>
        /// Constructs a new raster image header
        /// </summary>
        /// <param name="pixelWidth">raster width in pixel</param>
        /// <param name="pixelHeight">raster height in pixel</param>
        /// <param name="format">The pixel format</param>
        /// <param name="physicalPixelSizeX">physical pixel size in mm x-dir</param>
        /// <param name="physicalPixelSizeY">physical pixel size in mm y-dir</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, double? physicalPixelSizeX, double? physicalPixelSizeY)
            : this(pixelWidth, pixelHeight, format, physicalPixelSizeX, physicalPixelSizeY, (pixelWidth * format.BitsPerPixel + 7) / 8)
        {
        }

        /// <summary>
        /// Constructs a new raster image header
        /// </summary>
        /// <param name="pixelWidth">raster width in pixel</param>
        /// <param name="pixelHeight">raster height in pixel</param>
        /// <param name="format">The pixel format</param>
        /// <param name="stride">bytes stride</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format, Int32 stride)
            : this(pixelWidth, pixelHeight, format, null, null, stride)
        {
        }

        /// <summary>
        /// Constructs a new raster image header
        /// </summary>
        /// <param name="pixelWidth">raster width in pixel</param>
        /// <param name="pixelHeight">raster height in pixel</param>
        /// <param name="format">The pixel format</param>
        public RasterImageHeader(int pixelWidth, int pixelHeight, PixelFormat format)
            : this(pixelWidth, pixelHeight, format, null, null, ((pixelWidth * format.BitsPerPixel + 7) / 8))
        {
        }
        #endregion

        #endregion

        #region Private Members

        #region Constructors
        /// <summary>
        /// Constructs a new raster image header
        /// </summary>
        private RasterImageHeader()
        {
        }
        #endregion 

        #endregion
    }
}
