/*
 * Builds a MediaInfo for a TIFF image. An acquisition date and classic take type supplied by the
 * caller override what the file carries. GetMediaInfo decodes the file once, and its import
 * delegate captures the decoded pixels, header, tags and acquisition info, so the stream is not
 * opened again at import time. Orientation follows the same rule as EvvovikTiffFileImporter. No
 * creation date, preview or patient info is passed on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileImport
{
    public static class SlidaFileImporter
    {
        public static MediaInfo GetMediaInfo(IStreamProvider streamProvider, DateTime? acquisitionDateTime, string classicTakeType)
        {
            using (var stream = streamProvider.ProvideStream())
            using (var memStream = StreamTools.LoadIntoMemoryStream(stream))
            {
                string descriptor;
                byte[] pixelData;
                RasterImageHeader header;
                AcquisitionInfoSource infoSource;
                List<FreeImageTiffTag> tiffTags;
                string protectionState;

                CommonLoadSaveTools.GetFixedBitmap(memStream, out tiffTags, out pixelData, out header, out infoSource, out descriptor, out protectionState);

                // Patching happens before the delegate captures infoSource, so the import sees the
                // overriding values.
                infoSource = PatchAcquisitionDataIfGiven(acquisitionDateTime, classicTakeType, infoSource);

                BufferTools.SetImageOrientationToTopLeft(pixelData, header, EvvovikTiffFileImporter.GetEvvovikTiffImportOrientation(tiffTags));

                // Anzahl der abgelegten Bytes im RawData-Stream
                var rawMediaSize = header.PixelHeight*header.Stride;

                var rawDataHash = HashingAlgorithm.ComputeHash(pixelData, HashingAlgorithm.HashAlgorithmType.Sha256);

                // The closure keeps pixelData, header, infoSource and tiffTags alive for as long
                // as this MediaInfo is referenced.
                var mediaInfo = new MediaInfo(
                    (manager, progressSequenceFactory, parent) =>
                    {
                        var image = manager.CreateMediaModel<IRasterImageModel>(descriptor);
                        image.IsInitial = true;
                        image.Import(pixelData, header, infoSource);
                        // Import der ggf. vorhandenen Bestellungen
                        var orders = CommonImportExportTools.GetOrders(ConvertTools.GetNgProperties(tiffTags), image);

                        // im Fall einer TIf-Datei gibt es nur ein Image => dieses wird direkt zurückgegeben
                        return new MediaLoadResult(image, orders, new FindingImportInfo[0], null, null);
                    },
                    streamProvider.Filepath,
                    descriptor,
                    null,
                    rawMediaSize,
                    rawDataHash,
                    null,
                    null,
                    false
                    );

                return mediaInfo;
            }
        }

        /// <summary>
        /// Returns the original source when nothing is given. A non-Evvovik source is replaced
        /// entirely, dropping its other data; a Evvovik source is modified in place.
        /// </summary>
        private static AcquisitionInfoSource PatchAcquisitionDataIfGiven(DateTime? acquisitionDateTime, string classicTakeType, AcquisitionInfoSource infoSource)
        {
            // With neither value given, the decoded acquisition info is passed through unchanged.
            if (!acquisitionDateTime.HasValue && string.IsNullOrEmpty(classicTakeType)) 
                return infoSource;

            // Raw info of any other type is replaced by a new AcquisitionInfoS42 holding only the
            // date, take type and region.
            if (!(infoSource.RawAcquisitionInfo is EvvovikTiffRawInfo))
            {
                return new AcquisitionInfoSource(new AcquisitionInfoS42
                {
                    AcquisitionDateTime = acquisitionDateTime,
                    TakeType = ClassicTakeTypeHelper.GetType(classicTakeType),
                    Region = ClassicTakeTypeHelper.GetRegio(classicTakeType),
                }, false);
            }

            EvvovikTiffRawInfo evvovikInfo = (EvvovikTiffRawInfo)infoSource.RawAcquisitionInfo;

            // Any existing DateTime tags are removed first, so exactly one remains, written as
            // TIFF tag 0x132 in ASCII using the "yyyy:MM:dd HH:mm:ss" layout.
            if (acquisitionDateTime.HasValue)
            {
                var timestampDateTime = acquisitionDateTime.Value.ToString("yyyy:MM:dd HH:mm:ss");
                evvovikInfo.TiffTags.RemoveAll(t => t.TagKey == "DateTime");
                evvovikInfo.TiffTags.Add(new FreeImageTiffTag(0x132, "DateTime", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, timestampDateTime));
            }

            // The take type is stored NUL-terminated and only when the encoded bytes are exactly 5
            // long. For example, four single-byte characters plus the terminator give 5. A null
            // take type encodes to a single byte and is not stored.
            var nullTerminatedType = classicTakeType + "\0";
            var takeTypeBytes = EncodingHelper.GetCurrentEncoding().GetBytes(nullTerminatedType);
            if (takeTypeBytes.Length == 5)
            {
                // The supplemental value is read into a local, changed and assigned back, so the
                // change reaches the raw info even if the property returns a copy.
                var supplemental = evvovikInfo.EvvovikSupplemental;
                supplemental.SzTakeType = takeTypeBytes;
                evvovikInfo.EvvovikSupplemental = supplemental;
            }

            // The same source object is returned, now carrying the changed tags and supplemental
            // data.
            return infoSource;
        }
    }
}
