/*
 * Loads a single DICOM image into a raster image model. It first checks that the stream is DICOM
 * and takes acquisition info from the reader. It then extracts pixels and header, corrects the row
 * order for older Evvovik TIFF data, and loads the result into the model.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using System.Globalization;
using System.IO;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Loads a DICOM volume.
    /// </summary>
    public class DicomSingleFrameLoader : IMediaBaseModelLoader
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DicomSingleFrameLoader(AcquisitionInfoGateway acquisitionInfoGateway)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
        }

        /// <summary>
        /// Returns the type specifier this loader handles.
        /// </summary>
        public string SupportedFileType => "DICOM.SingleFrame";

        /// <summary>
        /// Loads a Dicom file.
        /// </summary>
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);

            // The model must be a raster image; the type check runs before the stream is read.
            var outputImage = outputModel.AssertType<IRasterImageModel>("Model must be a RasterImage");

            DicomReader dicomReader;
            // The reader is disposed at the end of the block, so everything it produces is
            // extracted inside it.
            using (dicomReader = new DicomReader(inputStream))
            {
                // A non-DICOM stream stops the load before any pixel data is read.
                if (dicomReader.IsDicomFile() == false)
                {
                    throw new FenterixDecodeException("Media file is not DICOM");
                }

                // Acquisition info is built from the reader before the pixels, because the
                // orientation fix below depends on it.
                var acquisitionInfo = _acquisitionInfoGateway.GetAcquisitionInfoSource(outputImage, dicomReader);

                var imageDataAndHeader = dicomReader.GetRasterImageDataAndHeader(false);
                var pixeldata = imageDataAndHeader.Item1;
                var header = imageDataAndHeader.Item2;

                // Runs before Load so the model only ever receives top-left ordered pixels.
                FixPre412TiffOrientation(pixeldata, header, acquisitionInfo);

                outputImage.Load(pixeldata, header, acquisitionInfo);
            }
        }

        /// <summary>
        /// Acts only when the raw info is EvvovikTiffRawInfo with codec version Before4_1_2; it
        /// then reorders the rows using the TIFF Orientation tag. All other data is left untouched.
        /// </summary>
        private static void FixPre412TiffOrientation(byte[] pixelData, RasterImageHeader rasterImageHeader, AcquisitionInfoSource acquisitionInfoSource)
        {
            var rawInfo = acquisitionInfoSource.RawAcquisitionInfo as RawInfo.EvvovikTiffRawInfo;
            if (rawInfo == null)
            {
                return;
            }

            var tiffCodecVersion = rawInfo.TiffCodecVersion;
            if (tiffCodecVersion != RawInfo.TiffCodecVersion.Before4_1_2)
            {
                return;
            }

            //image is stored bottom up, convert to top down requirered by portal
            var dscTagOrientation = rawInfo.TiffTags.Find(t => t.TagKey == "Orientation");
            // A tag value that does not parse as an unsigned 16-bit integer falls back to 0 before
            // it is mapped to an orientation.
            ushort n;
            if (!ushort.TryParse(dscTagOrientation.TagValue, NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out n))
            {
                n = 0;
            }
            var orientation = FreeImageReader.OrientationCodeToEnum(n);
            // Returns nothing, so the adjustment lands in the same pixelData array that the caller
            // then passes to outputImage.Load.
            pixelData.SetImageOrientationToTopLeft(rasterImageHeader, orientation);
        }
    }
}
