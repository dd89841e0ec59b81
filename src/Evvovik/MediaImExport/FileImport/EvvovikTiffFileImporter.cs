/*
 * Recognises TIFF files by their content and turns each one into a single raster image for import.
 * GatherMedia runs a first pass through GetMediaInfo, which decodes the pixels to compute the raw
 * size, a SHA-256 hash, a preview, patient data and a creation date. The actual import is deferred
 * to a delegate that calls ImportFactory, which asks the stream provider for the file again and
 * decodes it a second time, so the provider must be able to supply a fresh stream on each request.
 * Both passes apply the same orientation from GetEvvovikTiffImportOrientation, so the hashed
 * pixels match the imported ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileImport
{
    public class EvvovikTiffFileImporter : IMediaFileImporter
    {
        /// <summary>
        /// A new list is built on every call, so a caller may change the returned list without
        /// affecting later calls.
        /// </summary>
        public List<string> GetSupportedFileExtensions()
        {
            return new List<string>
            {
                ".tif",
                ".tiff"
            };
        }

        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = GetMediaInfo(streamProvider);

            // A null from GetMediaInfo means the content is not TIFF, whatever the file extension
            // says; returning null reports the file as unsupported to the caller.
            if (mediaInfo == null)
            {
                // Das Fileformat wird vom Importer nicht unterstützt
                return null;
            }

            return new SingleMediaInfoSource(mediaInfo);
        }

        private static MediaInfo GetMediaInfo(IStreamProvider streamProvider)
        {
            // The whole file is buffered in memory, and both the format check and the decode read
            // from that copy; the original stream is disposed when the using block ends.
            using (var stream = streamProvider.ProvideStream())

            // Memory-ByteBuffer erzeugen
            using (var memStream = StreamTools.LoadIntoMemoryStream(stream))
            {
                // The format is judged from the bytes, not the extension, so a ".tif" file holding
                // another format is skipped here.
                if (FreeImage.GetFileTypeFromStream(memStream) != FREE_IMAGE_FORMAT.FIF_TIFF)
                {
                    // Keine TIFF-Datei => File wird ignoriert
                    return null;
                }

                List<FreeImageTiffTag> tags;
                byte[] pixelData;
                RasterImageHeader header;
                AcquisitionInfoSource infoSource;
                string descriptor;
                string classicTakeType;

                CommonLoadSaveTools.GetFixedBitmap(memStream, out tags, out pixelData, out header, out infoSource, out descriptor, out classicTakeType);
                // Pixels are flipped or rotated in place to top-left before hashing and preview
                // creation, so the hash describes the pixels as they will be stored.
                BufferTools.SetImageOrientationToTopLeft(pixelData, header, GetEvvovikTiffImportOrientation(tags));

                // The size counts whole rows including stride padding, for example 100 rows with a
                // stride of 256 bytes give 25600 bytes.
                var rawMediaSize = header.PixelHeight*header.Stride;

                var rawDataHash = HashingAlgorithm.ComputeHash(pixelData, HashingAlgorithm.HashAlgorithmType.Sha256);

                // Erstellung eines Preview-Bildes
                var previewImageStream = CommonImportExportTools.CreatePreviewImage(pixelData, header);

                // Evvovik Daten aus Tiff ermitteln (Patientendaten, Creationsdate)
                var patientInfo = TiffDataHelpers.GetPatientInfo(tags);

                // The dedicated tag wins; plugin data is only consulted when the tag yields null,
                // and the date may still end up null.
                var createDate = TiffDataHelpers.GetCreationDateFromTag(tags)
                                 ?? TiffDataHelpers.GetCreationDateFromPluginData(tags);

                // The delegate captures the stream provider rather than the decoded pixels, so the
                // pixel buffer from this pass is not held until import; import decodes again from
                // a new stream.
                var mediaInfo = new MediaInfo(
                    (manager, progressSequenceFactory, parent) => ImportFactory(streamProvider, manager),
                    streamProvider.Filepath,
                    descriptor,
                    createDate,
                    rawMediaSize,
                    rawDataHash,
                    new PreviewImageImportInfo(".png", previewImageStream),
                    patientInfo,
                    false
                    );

                return mediaInfo;
            }
        }

        /// <summary>
        /// Repeats the decode and orientation steps of GetMediaInfo, then creates an initial raster
        /// image model of the file's descriptor, fills it and attaches any orders read from the
        /// tags.
        /// </summary>
        private static MediaLoadResult ImportFactory(IStreamProvider streamprovider, IMediaFactory mediaFactory)
        {
            using (var stream = streamprovider.ProvideStream())

            // Memory-ByteBuffer erzeugen
            using (var memStream = StreamTools.LoadIntoMemoryStream(stream))
            {
                List<FreeImageTiffTag> tags;
                byte[] pixelData;
                RasterImageHeader header;
                AcquisitionInfoSource infoSource;
                string descriptor;
                string classicTakeType;

                CommonLoadSaveTools.GetFixedBitmap(memStream, out tags, out pixelData, out header, out infoSource, out descriptor, out classicTakeType);
                BufferTools.SetImageOrientationToTopLeft(pixelData, header, GetEvvovikTiffImportOrientation(tags));

                var newImage = mediaFactory.CreateMediaModel<IRasterImageModel>(descriptor);
                newImage.IsInitial = true;
                newImage.Import(pixelData, header, infoSource);

                // Classic regions are set only when the take type resolves to a tooth number;
                // otherwise the model keeps its default regions.
                var teeth = TryGetTeethFromClassicTakeType(classicTakeType);
                if (teeth != null)
                    newImage.ClassicRegions = ClassicRegionCollection.Build(teeth);


                // Import der ggf. vorhandenen Bestellungen
                var orders = CommonImportExportTools.GetOrders(ConvertTools.GetNgProperties(tags), newImage);

                // im Fall einer TIf-Datei gibt es nur ein Image => dieses wird direkt zurückgegeben
                return new MediaLoadResult(newImage, orders, new FindingImportInfo[0], null, null);
            }
        }

        /// <summary>
        /// The checks run in a fixed order. An Orientation tag always wins. Without a
        /// PhotometricInterpretation tag the enum default is returned. A value of 2 gives TopRight.
        /// Any other value lets the Software tag decide: JPEG compression gives
        /// CustomAxisOrientation1, a non-internal image gives TopRight, and every remaining case
        /// gives CustomAxisOrientation1.
        /// </summary>
        public static ImageOrientation GetEvvovikTiffImportOrientation(List<FreeImageTiffTag> tags)
        {
            var orientation = CommonLoadSaveTools.ToShort(tags.Find(t => t.TagKey == "Orientation"));
            if (orientation.HasValue)
                return FreeImageReader.OrientationCodeToEnum(orientation.Value);

            // files tagged with photometric interpretation 2 have top right orientation
            var photometricInterpretation = CommonLoadSaveTools.ToShort(tags.Find(t => t.TagKey == "PhotometricInterpretation"));
            if (!photometricInterpretation.HasValue)
            {
                return default(ImageOrientation);
            }
            if (photometricInterpretation == 2)
            {
                return ImageOrientation.TopRight;
            }

            var software = tags.Find(t => t.TagKey == "Software");

            var xgSoftwareString = new XGSoftwareString(software.TagValue);

            if (xgSoftwareString.GetIsJpegCompressed() == true)
            {
                return ImageOrientation.CustomAxisOrientation1;
            }

            if (xgSoftwareString.GetIsInternalImage() == false)
            {
                return ImageOrientation.TopRight;
            }

            return ImageOrientation.CustomAxisOrientation1;
        }

        /// <summary>
        /// Tries to derive the tooth number (ISO 3950) from the classic take type.
        /// </summary>
        private static string[] TryGetTeethFromClassicTakeType(string classicTakeType)
        {
            // A blank take type yields null, which leaves ClassicRegions untouched in
            // ImportFactory.
            if (string.IsNullOrWhiteSpace(classicTakeType))
                return null;

            // The type and regio parts are split out and sanitised before the lookup; a tooth
            // found there is wrapped in a one-element array for ClassicRegionCollection.Build.
            var type = ClassicTakeTypeHelper.SanitizeTakeTypePart(ClassicTakeTypeHelper.GetType(classicTakeType));
            var regio = ClassicTakeTypeHelper.SanitizeTakeTypePart(ClassicTakeTypeHelper.GetRegio(classicTakeType));
            var tooth = ClassicTakeTypeHelper.TryGetToothNumberFromTakeTypeAndRegio(type, regio);
            if (string.IsNullOrWhiteSpace(tooth))
                return null;

            return new[] { tooth };
        }
    }
}
