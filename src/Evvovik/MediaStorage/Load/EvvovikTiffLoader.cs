/*
 * Loads an Evvovik TIFF raster image. It buffers the input, decodes tags, pixels, header and
 * acquisition info in one call, and forces the pixel rows to top-left order from the TIFF tags
 * before loading the model. Any failure inside the decode is wrapped in one exception type.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using System.Collections.Generic;
using System.IO;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads a EvvovikTiff raster image.
    /// </summary>
    public class EvvovikTiffLoader : IMediaBaseModelLoader
    {
        /// <summary>
        /// Type specifier used to pick this loader for XG raster images.
        /// </summary>
        public string SupportedFileType => "XG.RasterImage";

        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);

            var outputImage = outputModel.AssertType<IRasterImageModel>("Model must be a RasterImage");
            try
            {
                using (var memoryStream = inputStream.LoadIntoMemoryStream())
                {
                    // The two discarded out values are not needed here; tags are kept only to work
                    // out the orientation.
                    CommonLoadSaveTools.GetFixedBitmap(memoryStream, out var tags, out var pixelData, out var rasterHeader, out var acquisitionInfo, out _, out _, true);

                    // Ensure TopDown orientation of image data.
                    pixelData.SetImageOrientationToTopLeft(rasterHeader, GetEvvovikTiffLoadOrientation(tags));
                    outputImage.Load(pixelData, rasterHeader, acquisitionInfo);
                }
            }
            catch (System.Exception e)
            {
                throw new FenterixDecodeException("Loading failed", e);
            }
        }

        /// <summary>
        /// Picks the stored row order. An Orientation tag decides alone. Without it,
        /// PhotometricInterpretation MinIsWhite or MinIsBlack gives BottomLeft and any other value
        /// gives TopLeft. With neither tag the result is Undefined, so a grayscale file without an
        /// Orientation tag is treated as bottom-up.
        /// </summary>
        public static ImageOrientation GetEvvovikTiffLoadOrientation(List<FreeImageTiffTag> tags)
        {
            // Windows applications are able to load the Orientation and/or PhotometricInterpretation
            // tag to detect the orientation.
            var orientationValue = CommonLoadSaveTools.ToShort(tags.Find(t => t.TagKey == "Orientation"));

            // The Orientation tag takes priority over PhotometricInterpretation.
            if (null != orientationValue)
            {
                return FreeImageReader.OrientationCodeToEnum(orientationValue.Value);
            }

            var photometricInterpretationValue = CommonLoadSaveTools.ToShort(tags.Find(t =>
                    t.TagKey == "PhotometricInterpretation"));

            if (null == photometricInterpretationValue)
            {
                return ImageOrientation.Undefined;
            }

            // Only the two grayscale photometric values map to BottomLeft; palette, RGB and any
            // other value map to TopLeft.
            return photometricInterpretationValue == (ushort) FREE_IMAGE_PHOTOMETRIC.FIPI_MINISWHITE ||
                   photometricInterpretationValue == (ushort) FREE_IMAGE_PHOTOMETRIC.FIPI_MINISBLACK
                ? ImageOrientation.BottomLeft
                : ImageOrientation.TopLeft;
        }
    }
}
