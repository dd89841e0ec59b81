using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V1.Acquisition;
using Evvovik.MediaImExport.FileExport;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Api.Common.V1.Internal.Acquisition
{
    /// <summary>
    /// Imports captured bitmaps either into a given patient's record or, without a current patient,
    /// as tagged TIFF files in a temp folder; both paths end by sending a notification.
    /// </summary>
    internal class RasterImageImporter : IRasterImageImporter
    {
        readonly IMediaFactory _mediaFactory;
        readonly IPatientManager _patientManager;
        readonly INotificationClient _notificationClient;
        readonly EvvovikTiffFileExporter _tiffFileExporter;

        public RasterImageImporter(IMediaFactory mediaFactory, IPatientManager patientManager,
            INotificationClient notificationClient, EvvovikTiffFileExporter exporter)
        {
            _mediaFactory = mediaFactory;
            _patientManager = patientManager;
            _notificationClient = notificationClient;
            _tiffFileExporter = exporter;
        }

        public void Import(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, Guid patientGuid, bool tryDisplayMedia, bool isBillingRelevant)
        {
            var patient = _patientManager.TryGetPatient(patientGuid, false);
            var createdMedia = DoImport(bitmap, imageType, captureDevice, patient);    

            var defaultMedia = new List<Guid>();
            if (isBillingRelevant)
            {
                defaultMedia.Add(createdMedia.RootNode.Guid);
            }

            // The created root node is always reported as acquired; it is listed as default media
            // only when billing relevant, and the last flag is the inverse of tryDisplayMedia.
            _notificationClient.Inform(new AcquisitionFinishedNotification(new[] { createdMedia.RootNode.Guid }, defaultMedia, _notificationClient.ClientGuid, Environment.MachineName, !tryDisplayMedia));
        }
        
        /// <summary>
        /// Async void, so callers cannot await it and exceptions from the saves are not returned to
        /// them.
        /// </summary>
        public async void ImportWithoutSelectedPatient(IEnumerable<BitmapSource> bitmaps, RasterImageTypes imageType, string captureDevice, string tempFolderName)
        {
            // Does nothing when a patient is currently selected, because those images belong in
            // the patient record instead.
            if (bitmaps.IsNullOrEmpty() || tempFolderName.IsNullOrEmpty() || _patientManager.CurrentPatientModel != null)
                return;

            var fileExt = captureDevice;
            if (fileExt.IsNullOrEmpty())
            {
                // Without a device name the files are still named, e.g. "VideoFile_0.tif",
                // "VideoFile_1.tif".
                fileExt = "VideoFile"; 
            }

            var tempFolder = FolderManager.ProvideUserTempFolder(tempFolderName);

            try
            {
                var dir = new DirectoryInfo(tempFolder);

                // Every existing file in the temp folder is deleted first, so the folder holds only
                // this batch when the notification is sent.
                dir.GetFiles().ToList().ForEach(f => f.Delete());

                var tifTasks = new List<Task>();

                int index = 0;
                foreach (var bitmap in bitmaps)
                {
                    // The index follows the enumeration order and starts at 0 on every call, e.g.
                    // "Cam_0.tif", "Cam_1.tif".
                    var filePath = Path.Combine(tempFolder, string.Format("{0}_{1}.tif", fileExt, index++));
                    tifTasks.Add(SaveAsEvvovikTiff(bitmap, imageType, captureDevice, filePath));
                }

                // The notification is sent only after all files are written; if any save fails, no
                // notification is sent.
                await Task.WhenAll(tifTasks);
            }
            catch (Exception)
            {
                return;
            }

            _notificationClient.Inform(new TempImportFilesAvailableNotification(){FolderPath = tempFolder});
        }

        /// <summary>
        /// The bitmap is passed by ref because a non-Bgr24 source is replaced by a Bgr24 conversion,
        /// which matches the Bgr24 format declared in the raster header.
        /// </summary>
        private AcquisitionInfoS42 CreateAcquisitionInfoAndValidateBitmap(RasterImageTypes imageType, string captureDevice, ref BitmapSource bitmap)
        {
            // some capture drivers deliver 32 bit per pixel even with 24 bit pixel formats
            if (bitmap.Format != System.Windows.Media.PixelFormats.Bgr24)
            {
                var formatedBitmap = new FormatConvertedBitmap();
                formatedBitmap.BeginInit();
                formatedBitmap.Source = bitmap;
                formatedBitmap.DestinationFormat = System.Windows.Media.PixelFormats.Bgr24;
                formatedBitmap.EndInit();
                bitmap = formatedBitmap;
            }

            var takeType = "";
            // Only intraoral images get the take type "VI"; all others keep an empty string, which
            // CreateSupplementalData skips.
            if (imageType == RasterImageTypes.Image2D_Intraoral)
                takeType = "VI";

            return new AcquisitionInfoS42
            {
                AcquisitionDateTime = DateTime.Now,
                AcquisitionDriver = GetType().Name,
                Hardware = captureDevice,
                ImageAreaDoseProduct = 0,
                TakeType = takeType
            };
        }

        private async Task SaveAsEvvovikTiff(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, string tempFileName)
        {
            var acquisitionInfo = CreateAcquisitionInfoAndValidateBitmap(imageType, captureDevice, ref bitmap);

            var rasterImage = CreateRasterImageFromBitmapSource(bitmap);

            var rawBuffer = rasterImage.Item2;
            var rasterImageHeader = rasterImage.Item1;

            // Orientation is normalised before export so the TIFF uses the same top-left layout as
            // the patient import.
            rawBuffer.SetImageOrientationToTopLeft(rasterImageHeader, ImageOrientation.TopLeft);

            var tags = CreateDefaultTiffTags(captureDevice);
            var supplementalData = CreateSupplementalData(acquisitionInfo);
            var rawInfos = new EvvovikTiffRawInfo(tags, supplementalData, new byte[0]);

            // The export runs synchronously; only the copy to disk is awaited.
            var memoryStream = _tiffFileExporter.Export(rawBuffer, rasterImageHeader, rawInfos);
            using (var tiffFile = new FileStream(tempFileName, FileMode.Create))
            {
                await memoryStream.CopyToAsync(tiffFile);
            }
        }

        private IRasterImageModel DoImport(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, IPatientModel patient)
        {
            var image = _mediaFactory.CreateMediaModel<IRasterImageModel>(imageType.DescriptorLogicalName);

            var acquisitionInfo = CreateAcquisitionInfoAndValidateBitmap(imageType, captureDevice, ref bitmap);

            var rasterImage = CreateRasterImageFromBitmapSource(bitmap);

            var rawBuffer = rasterImage.Item2;
            var rasterImageHeader = rasterImage.Item1;

            rawBuffer.SetImageOrientationToTopLeft(rasterImageHeader, ImageOrientation.TopLeft);

            // False is passed along with the acquisition info on every import here.
            image.Import(rawBuffer, rasterImageHeader, new AcquisitionInfoSource(acquisitionInfo, false));

            var root = image.RootNode;

            // The patient is set before SaveTree so the record is stored with its owner.
            root.SetPatient(patient);

            root.RootNode.SaveTree();

            return image;
        }

        private static Tuple<RasterImageHeader, byte[]> CreateRasterImageFromBitmapSource(BitmapSource bitmapSource)
        {
            // Rows are rounded up to whole bytes with no extra padding, e.g. 101 px at 24 bpp
            // gives (2424+7)/8 = 303 bytes.
            var stride = ((bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel) + 7)/8;
            var pixelBuffer = new byte[bitmapSource.PixelHeight*stride];
            bitmapSource.CopyPixels(pixelBuffer, stride, 0);

            // The header always declares Bgr24, so the pixels must already be converted to Bgr24.
            var rasterImageHeader = new RasterImageHeader(bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                System.Windows.Media.PixelFormats.Bgr24, UnitMath.ConvertDpiToPelsPerMeter(bitmapSource.DpiX),
                UnitMath.ConvertDpiToPelsPerMeter(bitmapSource.DpiY), stride);

            return new Tuple<RasterImageHeader, byte[]> (rasterImageHeader, pixelBuffer);
        }

        private static List<FreeImageTiffTag> CreateDefaultTiffTags(string captureDevice)
        {
            return new List<FreeImageTiffTag>
            {
                new FreeImageTiffTag(305, "Software", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, string.Empty),
                new FreeImageTiffTag(272, "Model", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, captureDevice),
                new FreeImageTiffTag(271, "Make", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, "Evvovik"),
                new FreeImageTiffTag(270, "ImageDescription", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, "    "),
                new FreeImageTiffTag(285, "PageName", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, string.Empty),
                new FreeImageTiffTag(296, "ResolutionUnit", FreeImageTiffTag.FI_TagType.FreeImage_Short, "3"),
                new FreeImageTiffTag(306, "DateTime", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"))
            };
        }

        private static SupplementalData CreateSupplementalData(AcquisitionInfoS42 acquisitionInfo)
        {
            // Field sizes are fixed byte lengths; fields left untouched stay all zero.
            var supplementalData = new SupplementalData
            {
                SzVersion = new byte[7],
                SzExtID = new byte[21],
                SzTreat = new byte[13],
                SzAutoCorr = new byte[96],
                SzXRayParam = new byte[196],
                SzTakeType = new byte[5],
                RgchReserved = new byte[32],
                RgchHeadEnd = new byte[2]
            };

            // Copied without a length limit, so the encoded text must fit the 7-byte field with
            // room for the trailing zero.
            var version = System.Text.Encoding.GetEncoding("ibm850").GetBytes("STF100");
            Buffer.BlockCopy(version, 0, supplementalData.SzVersion, 0, version.Length);

            var currentEncoding = EncodingHelper.GetCurrentEncoding();
            var xRayStringBuffer = CommonLoadSaveTools.GetXRayParams(acquisitionInfo);
            if (!string.IsNullOrWhiteSpace(xRayStringBuffer))
            {
                var unlimitedData = currentEncoding.GetBytes(xRayStringBuffer);
                supplementalData.SzXRayParam = CreateLimitedZeroTerminatedBuffer(unlimitedData, 196);
            }

            if (acquisitionInfo.AutoCal.HasValue)
            {
                // AutoCal in [s] double but numBuffer in [ms]
                var numBuffer = acquisitionInfo.AutoCal.Value*1000;
                // For example, AutoCal 1.5 s becomes 1500 ms and the text "V,1 C,1500".
                var autoCalBuffer = string.Format("V,1 C,{0:F0}", numBuffer); //F0 - Fixed-point; no decimal digits
                var unlimitedData = currentEncoding.GetBytes(autoCalBuffer);
                supplementalData.SzAutoCorr = CreateLimitedZeroTerminatedBuffer(unlimitedData, 96);
            }

            if (!string.IsNullOrWhiteSpace(acquisitionInfo.TakeType))
            {
                var unlimitedData = currentEncoding.GetBytes(acquisitionInfo.TakeType);
                supplementalData.SzTakeType = CreateLimitedZeroTerminatedBuffer(unlimitedData, 5);
            }

            return supplementalData;
        }

        /// <summary>
        /// Returns a buffer of exactly limit bytes holding at most limit-1 source bytes, so the
        /// last byte is always zero; e.g. limit 5 keeps "ABCD" of "ABCDEF". Longer input is cut
        /// without error.
        /// </summary>
        internal static byte[] CreateLimitedZeroTerminatedBuffer(byte[] source, int limit)
        {
            var limitedBuffer = new byte[limit];
            var byteCount = Math.Min(source.Length, limit - 1);
            Array.Copy(source, 0, limitedBuffer, 0, byteCount);
            return limitedBuffer;
        }
    }
}
