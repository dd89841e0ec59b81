using System.Windows.Media;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Describes pixel.
    /// </summary>
    public class Pixel
    {
        /// <summary>
        /// This is fixed at construction and never changes afterwards.
        /// </summary>
        private readonly PixelFormat _colorFormat;

        private readonly byte[] _pixelData;

        /// <summary>
        /// Initializes a new instance of <see cref="Pixel"/>.
        /// </summary>
        /// <param name="colorFormat">Format of color data.</param>
        /// <param name="pixelData">Color data.</param>
        public Pixel(PixelFormat colorFormat, byte[] pixelData)
        {
            _colorFormat = colorFormat;
            // The array reference is stored without copying and null is accepted. Later changes to
            // the caller's array show up through PixelData.
            _pixelData = pixelData;
        }

        /// <summary>
        /// Gets format of color data.
        /// </summary>
        public PixelFormat ColorFormat
        {
            get
            {
                return _colorFormat;
            }
        }

        /// <summary>
        /// Gets color data.
        /// </summary>
        public byte[] PixelData
        {
            get
            {
                // The same array instance is returned, so callers can change the stored bytes.
                return _pixelData;
            }
        }
    }
}
