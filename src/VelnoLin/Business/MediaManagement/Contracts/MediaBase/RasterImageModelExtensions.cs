/*
 * Renders a raster image model into a bitmap after applying mirroring and rotation, with an
 * optional cap on its size. The overloads form a chain: those without arguments read Mirroring and
 * Rotation from the model, those without a limit pass none, and the IFenterixRasterImage variants
 * convert the finished bitmap. Every path ends in the full MirrorAndRotateToBitmap.
 */
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public static class RasterImageModelExtensions
    {
        public static FenterixBitmapSource MirrorAndRotateToBitmap(this IRasterImageModel model, AxisAligned2DMirroring mirroring, double rotation, bool limitSize, Size sizeLimit)
        {
            FenterixBitmapSource result = model.GetDefaultSourceInstance().RasterImage.ToBitmapSource();
            
            // The flips are applied before rotation, and the order matters: mirroring then
            // rotating by 90 differs from rotating then mirroring. The mapping crosses over, with
            // Vertical calling FlipHorizontal and Horizontal calling FlipVertical. Any other value
            // leaves the image unflipped.
            if (mirroring == AxisAligned2DMirroring.Vertical)
                result = result.FlipHorizontal();
            else if (mirroring == AxisAligned2DMirroring.Horizontal)
                result = result.FlipVertical();
            else if (mirroring == AxisAligned2DMirroring.All)
                result = result.FlipHorizontalAndVertical();

            // Only a rotation of exactly zero is skipped; any other angle, however small or
            // negative, goes through Rotate.
            if (Math.Abs(rotation) > 0)
                result = result.Rotate(rotation);

            result.Freeze();

            // The size limit is applied last, to the already frozen, mirrored and rotated bitmap.
            if (limitSize)
                result = result.LimitSize(sizeLimit);

            return result;
        }

        public static FenterixBitmapSource MirrorAndRotateToBitmap(this IRasterImageModel model, AxisAligned2DMirroring mirroring, double rotation)
        {
            // With limitSize false, Size.Empty is never read.
            return MirrorAndRotateToBitmap(model, mirroring, rotation, false, Size.Empty);
        }

        public static FenterixBitmapSource MirrorAndRotateToBitmap(this IRasterImageModel model)
        {
            return MirrorAndRotateToBitmap(model, model.Mirroring, model.Rotation);
        }

        public static IFenterixRasterImage MirrorAndRotate(this IRasterImageModel model, AxisAligned2DMirroring mirroring, double rotation, bool limitSize, Size sizeLimit)
        {
            return MirrorAndRotateToBitmap(model, mirroring, rotation, limitSize, sizeLimit).ToFenterixRasterImage();
        }

        public static IFenterixRasterImage MirrorAndRotate(this IRasterImageModel model, AxisAligned2DMirroring mirroring, double rotation)
        {
            return MirrorAndRotate(model, mirroring, rotation, false, Size.Empty);
        }

        public static IFenterixRasterImage MirrorAndRotate(this IRasterImageModel model)
        {
            return MirrorAndRotate(model, model.Mirroring, model.Rotation);
        }
    }
}
