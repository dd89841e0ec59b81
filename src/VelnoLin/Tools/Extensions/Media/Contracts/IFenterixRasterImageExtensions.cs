using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Conversions between raster images and WPF bitmaps. Every transform goes through a frozen
    /// bitmap and back, so each call allocates a fresh pixel buffer and the source image is never
    /// modified.
    /// </summary>
    public static class IFenterixRasterImageExtensions
    {
        /// <summary>
        /// Calculates a new FenterixBitmapSource based on the source image. 
        /// </summary>
        /// <param name="rasterImage">The source image thats used to generate the new FenterixBitmapSource.</param>
        /// <returns>Returns a new FenterixBitmapSource an FenterixRasterImage.</returns>
        public static FenterixBitmapSource ToBitmapSource(this IFenterixRasterImage rasterImage)
        {
            var rasterImageBitmapSource = new FenterixBitmapSource(rasterImage);
            // Freezing makes the bitmap read-only and usable from threads other than the one that
            // created it.
            rasterImageBitmapSource.Freeze();
            return rasterImageBitmapSource;
        }

        /// <summary>
        /// Converts a Bitmap source to a new FenterixRasterImage.
        /// </summary>
        /// <param name="source">The source Bitmap that will generate the new raster image <see cref="IFenterixRasterImage.Header"/> and <see cref="IFenterixRasterImage.Pixels"/> values.</param>
        /// <returns>Returns a new FenterixRasterImage of the source Bitmap.</returns>
        public static IFenterixRasterImage ToFenterixRasterImage(this BitmapSource source)
        {
            // Only an FenterixBitmapSource carries physical pixel size; any other BitmapSource yields
            // null for both axes, meaning unknown.
            var physicalPixelSizeX = (source as FenterixBitmapSource)?.PhysicalPixelSizeX;
            var physicalPixelSizeY = (source as FenterixBitmapSource)?.PhysicalPixelSizeY;
            return source.ToFenterixRasterImage(physicalPixelSizeX, physicalPixelSizeY);
        }

        /// <summary>
        /// Converts a Bitmap source to a new FenterixRasterImage of the given physical pixel size (null for unknown).
        /// </summary>
        public static IFenterixRasterImage ToFenterixRasterImage(this BitmapSource source, double? physicalPixelSizeX, double? physicalPixelSizeY)
        {
            // This header uses the packed stride computed from width and format, so any padding in
            // the source bitmap's rows is dropped in the copy.
            var header = new RasterImageHeader(source.PixelWidth, source.PixelHeight, source.Format, physicalPixelSizeX, physicalPixelSizeY);
            // Buffer size is rows times packed stride, for example 100 rows of 9 bytes is 900
            // bytes.
            byte[] pixels = new byte[source.PixelHeight * header.Stride];

            // Copies the full image; the stride passed here must match the one used to size the
            // buffer.
            source.CopyPixels(pixels, header.Stride, 0); 

            return new FenterixRasterImage(header, pixels);
        }

        /// <summary>
        /// Rotates the source raster image a certain amount of degrees and returns a new raster image of the rotated image.
        /// </summary>
        /// <param name="source">The source raster image that will be rotated.</param>
        /// <param name="degree">The amount of degrees to rotate the raster image.</param>
        /// <returns>Returns a new raster image of the rotated source raster image.</returns>
        public static IFenterixRasterImage Rotate(this IFenterixRasterImage source, double degree)
        {
            // Whether physical pixel size survives the round trip depends on the bitmap returned
            // by the transform being an FenterixBitmapSource.
            return source.ToBitmapSource().Rotate(degree).ToFenterixRasterImage();
        }

        /// <summary>
        /// Flips the source raster image horizontally and returns a new raster image of the flipped image.
        /// </summary>
        /// <param name="source">The source raster image that will be flipped horizontally.</param>
        /// <returns>Returns a new raster image of the flipped source raster image.</returns>
        public static IFenterixRasterImage FlipHorizontal(this IFenterixRasterImage source)
        {
            return source.ToBitmapSource().FlipHorizontal().ToFenterixRasterImage();
        }

        /// <summary>
        /// Flips the source raster image vertically and returns a new raster image of the flipped image.
        /// </summary>
        /// <param name="source">The source raster image that will be flipped vertically.</param>
        /// <returns>Returns a new raster image of the flipped source raster image.</returns>
        public static IFenterixRasterImage FlipVertical(this IFenterixRasterImage source)
        {
            return source.ToBitmapSource().FlipVertical().ToFenterixRasterImage();
        }

        /// <summary>
        /// Flips the source raster image horizontally and vertically and returns a new raster image of the flipped image.
        /// </summary>
        /// <param name="source">The source raster image that will be flipped horizontally and vertically.</param>
        /// <returns>Returns a new raster image of the flipped source raster image.</returns>
        public static IFenterixRasterImage FlipHorizontalAndVertical(this IFenterixRasterImage source)
        {
            return source.ToBitmapSource().FlipHorizontalAndVertical().ToFenterixRasterImage();
        }

        /// <summary>
        /// Converts the pixel format of an source raster image to an new pixel format and returns a new raster image with the format converted.
        /// </summary>
        /// <param name="source">The source raster image that will be converted.</param>
        /// <param name="targetPixelFormat">The pixel format for the target raster image.</param>
        /// <returns>Returns a new raster image with the pixel format conversion from the source raster image.</returns>
        public static IFenterixRasterImage ConvertPixelFormat(this IFenterixRasterImage source, PixelFormat targetPixelFormat)
        {
            // The resulting header's stride is recomputed from the target format's bits per pixel.
            return source.ToBitmapSource().ConvertPixelFormat(targetPixelFormat).ToFenterixRasterImage();
        }
    }
}
