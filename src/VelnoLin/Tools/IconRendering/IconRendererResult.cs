using System.Windows.Media;

namespace VelnoLin.Tools.IconRendering
{
    /// <summary>
    /// Represents the result of a icon rendering operation.
    /// </summary>
    public sealed class IconRendererResult
    {
        /// <summary>
        /// The array is stored as passed, not copied, so later writes by the caller or a reader of
        /// Data show through this instance.
        /// </summary>
        private readonly byte[] _data;
        private readonly int _width;
        private readonly int _height;
        /// <summary>
        /// Stride is the byte length of one pixel row; with padding it can exceed width times bytes
        /// per pixel, so Data is expected to hold at least height times stride bytes.
        /// </summary>
        private readonly int _stride;
        private readonly PixelFormat _format;

        /// <summary>
        /// Initializes a new instance of the <see cref="IconRendererResult"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="stride">The stride.</param>
        /// <param name="format">The format.</param>
        public IconRendererResult(byte[] data, int width, int height, int stride, PixelFormat format)
        {
            // No argument is checked here; null data or a zero or negative size is kept as given.
            _data = data;
            _width = width;
            _height = height;
            _stride = stride;
            _format = format;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data
        {
            // Returns the same array each time, so a caller that writes into it changes this
            // result for every other reader.
            get { return _data; }
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height
        {
            get { return _height; }
        }

        /// <summary>
        /// Gets the stride.
        /// </summary>
        /// <value>
        /// The stride.
        /// </value>
        public int Stride
        {
            get { return _stride; }
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public PixelFormat Format
        {
            get { return _format; }
        }
    }
}
