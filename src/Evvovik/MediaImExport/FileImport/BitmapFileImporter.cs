/*
 * Turns a single bitmap file into importable media in two stages. GatherMedia loads the whole
 * stream into memory and lets FreeImage detect the format from the content. It returns null for
 * any format other than BMP, PNG, TIFF, JPEG or JPEG 2000, and for a file tagged as an Evvovik
 * TIFF; otherwise it measures size, hash and preview and picks a model name. The returned
 * MediaInfo holds a callback that later reopens the stream through ImportFactory, so the stream
 * provider must be able to supply its stream a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport.FileImport
{
    public class BitmapFileImporter : IMediaFileImporter
    {
        /// <summary>
        /// These extensions only filter by file name; whether a file is taken is decided by the
        /// content check in GetMediaInfo.
        /// </summary>
        public List<string> GetSupportedFileExtensions()
        {
            return new List<string>
            {
                ".bmp", ".png", ".jpg", ".jp2", ".j2k", ".j2c", ".tif", ".tiff"
            };
        }

        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = GetMediaInfo(streamProvider);
            // A null media info, from unsupported or Evvovik-tagged content, is passed on as null
            // instead of as an empty source.
            return mediaInfo is null ? null : new SingleMediaInfoSource(mediaInfo);
        }

        private static MediaInfo GetMediaInfo(IStreamProvider streamProvider)
        {
            // The input is copied into a MemoryStream so the same bytes can be probed for their
            // format, decoded, and read again as a raw buffer.
            using (Stream inputStream = streamProvider.ProvideStream())
            using (MemoryStream bitmapStream = StreamTools.LoadIntoMemoryStream(inputStream))
            {
                var format = FreeImage.GetFileTypeFromStream(bitmapStream);
                switch (format)
                {
                    case FREE_IMAGE_FORMAT.FIF_BMP:
                    case FREE_IMAGE_FORMAT.FIF_PNG:
                    case FREE_IMAGE_FORMAT.FIF_TIFF:
                    case FREE_IMAGE_FORMAT.FIF_JP2:
                    case FREE_IMAGE_FORMAT.FIF_J2K:
                    case FREE_IMAGE_FORMAT.FIF_JPEG:
                        break;
                    default:
                        return null;
                }

                using (var bitmap = new FreeImageBitmap(bitmapStream))
                {
                    // Tags are read from the stream's whole underlying buffer with the current
                    // encoding, and a file whose tags mark it as an Evvovik TIFF is refused here.
                    var meta = bitmap.GetTiffTags(bitmapStream.GetBuffer(), EncodingHelper.GetCurrentEncoding());
                    if (meta.IsEvvovikTiff())
                    {
                        return null;
                    }

                    // Orientation is normalised before preview and hash are computed, and
                    // ImportFactory repeats this on its own decoded bitmap, so both work on the
                    // same pixel layout.
                    bitmap.SetImageOrientationToTopLeft(bitmap.GetOrientation());

                    bitmapStream.Position = 0;
                    var sizeHashAndPreview = CommonImportExportTools.GetSizeHashAndPreview(bitmap);

                    var pixelFormat = bitmap.GetMappedPixelFormat();
                    // Grayscale pixel formats are imported as XRay2D and every other format as
                    // Image2D.ColorPhoto.
                    var modelName = pixelFormat.IsGrayScale()
                        ? "XRay2D"
                        : "Image2D.ColorPhoto";

                    return new MediaInfo(
                        (IMediaFactory manager, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent) =>
                            ImportFactory(streamProvider, manager, modelName),
                        streamProvider.Filepath,
                        modelName,
                        creationDate: null,
                        calculatedMemorySize: sizeHashAndPreview.Item1,
                        importHash: sizeHashAndPreview.Item2,
                        previewImageInfo: new PreviewImageImportInfo(".png", sizeHashAndPreview.Item3),
                        patientInfo: null);
                }
            }
        }

        private static MediaLoadResult ImportFactory(IStreamProvider streamprovider, IMediaFactory mediaFactory, string descriptorLogicalName)
        {
            using (var inputStream = streamprovider.ProvideStream())
            using (var bitmap = new FreeImageBitmap(inputStream))
            {
                bitmap.SetImageOrientationToTopLeft(bitmap.GetOrientation());

                // Both items of the loaded tuple are handed to the model's Import in the same
                // order.
                var import = bitmap.LoadRasterImageDataAndHeader();
                IRasterImageModel mediaModel = mediaFactory.CreateMediaModel<IRasterImageModel>(descriptorLogicalName);

                mediaModel.IsInitial = true;   // Do not mark the media as modified
                mediaModel.Import(import.Item1, import.Item2, new AcquisitionInfoSource());

                return new MediaLoadResult(mediaModel);
            }
        }
    }
}
