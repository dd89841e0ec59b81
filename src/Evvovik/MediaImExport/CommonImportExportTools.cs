/*
 * Shared helpers for image import. They derive voxel size, a descriptor logical name and patient
 * name parts from a DicomReader, and hash raster pixel data while rendering a PNG thumbnail. They
 * also build order import infos from properties, read an MBM GUID from image XML and create a
 * media descriptor when one is missing. Voxel size prefers the shared functional group sequence
 * XML and falls back to separate tags. Name decomposition maps the caret-separated DICOM person
 * name components onto a first and last name pair. All members are static and keep no shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport
{
    public static class CommonImportExportTools
    {
        /// <summary>
        /// Same lookup as the overload below, with values read from the reader's imaging and
        /// radiation tag groups.
        /// </summary>
        public static double[] GetVoxelSize(this DicomReader that)
        {
            return GetVoxelSizeFromSharedSequence(that.DicomImaging.SharedFunctionalGroupSequence)
                ?? GetVoxelSizeFromTags(that.DicomImaging.PixelSpacing, that.DicomImaging.ImagerPixelSpacing, that.DicomRadiation.SliceThickness);
        }

        public static double[] GetVoxelSize(string sharedFunctionalGroupSequence, double[] pixelSpacing, double[] imagerPixelSpacing, double? sliceThickness)
        {
            return GetVoxelSizeFromSharedSequence(sharedFunctionalGroupSequence)
                   ?? GetVoxelSizeFromTags(pixelSpacing, imagerPixelSpacing, sliceThickness);
        }

        /// <summary>
        /// Scans every "element" descendant by its name attribute; a later match overwrites an
        /// earlier one. Only the first two spacing values are kept.
        /// </summary>
        private static double[] GetVoxelSizeFromSharedSequence(string sharedFunctionalGroupSequence)
        {
            double[] pixelSpacing = null;
            double? sliceThickness = null;
            foreach (var element in XDocumentUtil.SaveParse(sharedFunctionalGroupSequence).Descendants("element"))
            {
                var name = (string)element.Attribute("name");
                if (name == "PixelSpacing") pixelSpacing = DicomVRConverter.ParseVec2D(element.Value);
                if (name == "SliceThickness") sliceThickness = DicomVRConverter.ParseDicomDecimalString(element.Value);
            }
            // Returns null unless both values were found, so the caller falls back to the separate
            // tags.
            if (pixelSpacing == null || !sliceThickness.HasValue) return null;
            return new[] { pixelSpacing[0], pixelSpacing[1], sliceThickness.Value };
        }

        private static double[] GetVoxelSizeFromTags(double[] pixelSpacing, double[] imagerPixelSpacing, double? sliceThickness)
        {
            // PixelSpacing is preferred over ImagerPixelSpacing. The result is the two spacing
            // values followed by slice thickness, or null when either part is missing.
            var xyResolution = pixelSpacing ?? imagerPixelSpacing;
            if (xyResolution == null || !sliceThickness.HasValue) return null;
            return new[] { xyResolution[0], xyResolution[1], sliceThickness.Value };
        }

        /// <summary>
        /// A missing section or key yields false; the value is compared after lowercasing, so
        /// "TRUE" and "True" also enable it.
        /// </summary>
        public static bool AllowThirdPartyVolumeImport()
        {
            var config = ConfigurationManager.GetSection("ImportConfiguration") as NameValueCollection;
            if (config == null) return false;
            var allowThirdPartyVolumeImport = config.Get("allowThirdPartyVolumeImport") ?? string.Empty;
            return allowThirdPartyVolumeImport.ToLower() == "true";
        }

        /// <summary>
        /// Reads the "type" and "regio" attributes of the image XML root. The region is padded to
        /// two characters and prefixed to the type. Example: region "U", type "P" gives "U P".
        /// Without a type the result is null; without a region it is the bare type.
        /// </summary>
        internal static string TryGetTakeTypeFromImageXml(DicomReader dicomReader)
        {
            var imageXmlRoot = dicomReader.ImageXml();
            var takeType = (string)imageXmlRoot.Attribute("type");
            var takeRegion = (string)imageXmlRoot.Attribute("regio");
            if (takeType == null) return null;
            if (takeRegion == null) return takeType;
            return takeRegion.PadRight(2) + takeType;
        }

        /// <summary>
        /// Readers with the product's own manufacturer use DerivationDescription, or else the image
        /// XML. Otherwise only modalities IO and PX map to a take type, and every other modality
        /// passes null to the converter.
        /// </summary>
        internal static string TryGetDescriptorLogicalName(this DicomReader dicomReader)
        {
            string dicomTakeType = null;
            if (CommonLoadSaveTools.HasEvvovikManufacturer(dicomReader)) dicomTakeType = dicomReader.DicomMediaInfo.DerivationDescription ?? TryGetTakeTypeFromImageXml(dicomReader);
            else if (dicomReader.DicomMediaInfo.Modality == "IO") dicomTakeType = "XI";
            else if (dicomReader.DicomMediaInfo.Modality == "PX") dicomTakeType = "XP";
            return DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(dicomTakeType, string.Empty);
        }

        /// <summary>
        /// Returns the pixel data size, an MD5 hash of the pixels and a PNG preview stream.
        /// </summary>
        internal static Tuple<long, string, Stream> GetSizeHashAndPreview(this FreeImageBitmap bitmap)
        {
            var dataHeader = FreeImageReader.LoadRasterImageDataAndHeader(bitmap);
            var pixelData = dataHeader.Item1;
            var header = dataHeader.Item2;
            // The cast to long comes before the multiply, so the product is computed in 64 bits.
            // Example: 20000 rows × 120000 stride is 2.4e9, which exceeds int.
            var hashSize = (long)header.PixelHeight * header.Stride;
            var hash = HashingAlgorithm.ComputeHash(pixelData, HashingAlgorithm.HashAlgorithmType.Md5);
            var previewImage = CreatePreviewImage(pixelData, header);
            return Tuple.Create(hashSize, hash, previewImage);
        }

        /// <summary>
        /// DICOM PN values use '=' to separate representations and '^' to separate family, given,
        /// middle, prefix and suffix. Only the first representation is used, and each part is
        /// trimmed of spaces and '/'. Example: "A^B^C^D^E" gives first name "B C" and last name "A
        /// D E".
        /// </summary>
        internal static void DecomposeDicomPatient(string patientsName, out string firstName, out string lastName)
        {
            if (string.IsNullOrWhiteSpace(patientsName))
            {
                firstName = lastName = string.Empty;
                return;
            }

            // ElementAtOrDefault yields null for absent components, which the ?? turns into empty
            // strings.
            var parts = patientsName.Split('=')[0].Split('^').Select(it => it.Trim(' ', '/')).ToArray();
            var dicomPatient = new DicomPatientParts
            {
                FamilyName = parts.ElementAtOrDefault(0) ?? string.Empty,
                GivenNames = parts.ElementAtOrDefault(1) ?? string.Empty,
                MiddleName = parts.ElementAtOrDefault(2) ?? string.Empty,
                Prefixes = parts.ElementAtOrDefault(3) ?? string.Empty,
                Suffixes = parts.ElementAtOrDefault(4) ?? string.Empty,
            };

            //Prefix+Last+Middle != Last+Middle+Prefix!
            firstName = dicomPatient.GivenNames + PadNonempty(dicomPatient.MiddleName);
            lastName = dicomPatient.FamilyName + PadNonempty(dicomPatient.Prefixes) + PadNonempty(dicomPatient.Suffixes);
        }

        /// <summary>
        /// Adds a separating space only in front of non-blank parts, so missing components leave no
        /// extra spaces.
        /// </summary>
        private static string PadNonempty(string part)
        {
            return !string.IsNullOrWhiteSpace(part) ? " " + part : string.Empty;
        }

        internal static PatientImportInfo? GetPatientInfoNoFilter(this DicomReader dicomReader)
        {
            string firstName, lastName;
            DecomposeDicomPatient(dicomReader.DicomPatient.PatientsName, out firstName, out lastName);
            var birthDateTime = dicomReader.PatientsBirthDateTime();
            return new PatientImportInfo(firstName, lastName, birthDateTime);
        }

        /// <summary>
        /// The raw pixels are wrapped in a bitmap, converted to 24 bpp, scaled down with Lanczos3
        /// and written as PNG into a new MemoryStream that the caller owns.
        /// </summary>
        internal static Stream CreatePreviewImage(byte[] pixelData, RasterImageHeader rasterImageHeader)
        {
            var freeImageBitmap = new FreeImageBitmap(rasterImageHeader.PixelWidth, rasterImageHeader.PixelHeight, rasterImageHeader.Stride, ToPixelFormat(rasterImageHeader.Format), pixelData);
            freeImageBitmap.ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP);
            var thumbnailSize = ComputeThumbnailSize(rasterImageHeader);
            freeImageBitmap.Rescale(thumbnailSize.Width, thumbnailSize.Height, FREE_IMAGE_FILTER.FILTER_LANCZOS3);
            var memoryStream = new MemoryStream();
            freeImageBitmap.Save(memoryStream, FREE_IMAGE_FORMAT.FIF_PNG);
            return memoryStream;
        }

        /// <summary>
        /// The longer side becomes 150 and the other side keeps the aspect ratio, truncated to an
        /// int. Example: 3000×2000 (w×h) gives ratio 0.667 and 150×100; 1000×2000 gives ratio 2 and
        /// 75×150.
        /// </summary>
        private static Size ComputeThumbnailSize(RasterImageHeader rasterImageHeader)
        {
            const int LongerSideLimit = 150; //User Story 1868: Suchdienste: Thumbnails für alle Bilder erstellen
            int width, height;
            var aspectRatio = (double)rasterImageHeader.PixelHeight / rasterImageHeader.PixelWidth;
            if (aspectRatio < 1)
            {
                //Landscape
                width = LongerSideLimit;
                height = (int)(LongerSideLimit * aspectRatio);
            }
            else
            {
                //Portrait/Square
                width = (int)(LongerSideLimit / aspectRatio);
                height = LongerSideLimit;
            }
            return new Size(width, height);
        }

        /// <summary>
        /// Gray8 and Indexed8 map to 8 bpp indexed and Gray16 to 16 bpp grayscale; every other
        /// format is treated as 24 bpp RGB.
        /// </summary>
        private static System.Drawing.Imaging.PixelFormat ToPixelFormat(System.Windows.Media.PixelFormat pixelFormat)
        {
            if (pixelFormat == PixelFormats.Gray8 || pixelFormat == PixelFormats.Indexed8) return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
            if (pixelFormat == PixelFormats.Gray16) return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;
            return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }

        /// <summary>
        /// Returns a one-element list, or null (not an empty list) when there is no order.
        /// </summary>
        public static List<OrderImportInfo> GetOrders(NgProperties ngProperties, IMediaBaseModel rasterImageModel)
        {
            var order = GetOrder(ngProperties, rasterImageModel);
            return order != null ? new List<OrderImportInfo>(new[] { order }) : null;
        }

        public static OrderImportInfo GetOrder(NgProperties ngProperties, IMediaBaseModel rasterImageModel)
        {
            // No order exists when both the request reason and the responsible person are blank.
            if (string.IsNullOrWhiteSpace(ngProperties.NgRequestReason) && string.IsNullOrWhiteSpace(ngProperties.NgResponsible)) return null;

            // The responsible value becomes the doctor's last name, with an empty first name.
            var indicatingDoctor = string.IsNullOrWhiteSpace(ngProperties.NgResponsible)
                ? default(UserImportInfo?)
                : new UserImportInfo { LastName = ngProperties.NgResponsible, FirstName = string.Empty };

            // Only a trimmed value of exactly "2" counts as pregnant.
            var isPregnant = !string.IsNullOrWhiteSpace(ngProperties.NgPregnant) &&
                             ngProperties.NgPregnant.Trim() == "2";//User Story 2783: define DICOM-Tag for pregnancy

            return new OrderImportInfo
            {
                Reason = ngProperties.NgRequestReason ?? string.Empty,
                RequestID = ngProperties.NgRequestID ?? string.Empty,
                IsPatientPregnant = isPregnant,
                IndicatingDoctor = indicatingDoctor,
                AssociatedMedia = rasterImageModel.Guid
            };
        }

        /// <summary>
        /// Tries to get MBM GUID as written by image export.
        /// </summary>
        public static Guid? TryGetMbmGuid(XNode imageXml)
        {
            // Matches a PROPERTY child of the IMAGE root by its name attribute. A missing element
            // or an unparsable value attribute yields null.
            var mbmgProperty = imageXml.XPathSelectElement("/IMAGE/PROPERTY[@name='S4_MBM_GUID']");
            if (mbmgProperty == null) return null;
            Guid mbmGuid;
            if (!Guid.TryParse((string)mbmgProperty.Attribute("value"), out mbmGuid)) return null;
            return mbmGuid;
        }

        /// <summary>
        /// Drops nulls and unwraps the rest, keeping the input order.
        /// </summary>
        public static List<T> BoilDownToExistingValues<T>(this IEnumerable<T?> nullableInput) where T : struct
        {
            return nullableInput.Where(it => it.HasValue).Select(it => it.Value).ToList();
        }

        /// <summary>
        /// Lets callers pass nullable values inline; delegates to the enumerable overload above.
        /// </summary>
        public static List<T> BoilDownToExistingValues<T>(params T?[] nullableInput) where T : struct
        {
            return ((IEnumerable<T?>)nullableInput).BoilDownToExistingValues();
        }

        /// <summary>
        /// Existence is checked by descriptorLogicalName, while the new descriptor is created under
        /// newDescriptor.LogicalName. Each localization's CultureCode is turned into a CultureInfo,
        /// and the icon is updated only after the model is saved.
        /// </summary>
        public static void ImportDescriptorIfNotPresent(this IMediaBaseDescriptorManager descriptorManager, string descriptorLogicalName, MediaDescriptorImportInfo newDescriptor)
        {
            var existingDescriptor = descriptorManager.TryGetByLogicalName(descriptorLogicalName);
            if (existingDescriptor != null) return;
            var newLocalizations = newDescriptor.DescriptorLocalizations.Select(it =>
                new MediaDescriptorLocalization(new System.Globalization.CultureInfo(it.CultureCode), it.ShortName, it.VerboseName)).ToList();
            var descriptorModel = descriptorManager.CreateMediaBaseDescriptorModel(newDescriptor.LogicalName, newDescriptor.Category,
                newDescriptor.Classification, newDescriptor.IsXRay, newDescriptor.IsDisplayable, newLocalizations, newDescriptor.ClassicTakeType, newDescriptor.DefaultAnatomicRegions);
            descriptorManager.SaveMediaBaseDescriptorModel(descriptorModel);
            descriptorManager.UpdateIcon(newDescriptor.LogicalName, newDescriptor.Icon);
        }

        /// <summary>
        /// Holds the five DICOM person name components in their PN order.
        /// </summary>
        private struct DicomPatientParts
        {
            public string FamilyName;
            public string GivenNames;
            public string MiddleName;
            public string Prefixes;
            public string Suffixes;
        }
    }
}
