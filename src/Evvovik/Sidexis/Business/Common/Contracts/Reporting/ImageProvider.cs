using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Supplies the image of a report item: the report measures it first, then gets the bitmap for the
    /// size it arranged. The provider owns what it renders with and releases it on dispose.
    /// </summary>
    public abstract class ImageProvider : IDisposable
    {
        /// <summary>
        /// True when the image fills the space that it gets; false when it keeps its own size.
        /// </summary>
        public abstract bool Stretch { get; }

        /// <summary>
        /// Where the image wants to stand within the space that it got, set by <see cref="Get"/>.
        /// </summary>
        public Point DesiredPosition { get; protected set; }

        /// <summary>
        /// The font size for the overlays drawn on the image, set by <see cref="Get"/>.
        /// </summary>
        public double DesiredOverlayFontSize { get; protected set; }

        public bool IsEnoughSpaceInXDirection { get; protected set; }

        public bool IsEnoughSpaceInYDirection { get; protected set; }

        /// <summary>
        /// Renders the image for the size that the report arranged for it.
        /// </summary>
        public abstract BitmapSource Get(Size finalSize);

        /// <summary>
        /// The size that the image wants within the space available.
        /// </summary>
        public abstract Size Measure(Size availableSize);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The value as it is while the length reaches the threshold; below it, scaled down in
        /// proportion, e.g. 10 at a length of 125 with a threshold of 250 gives 5.
        /// </summary>
        protected static double ScaleBelowThreshold(double value, double length, double threshold)
        {
            return length < threshold ? value * length / threshold : value;
        }
    }
}
