/*
 * Static helpers used when loading media. They cut null-terminated byte fields into strings, build
 * X-ray parameter strings, classify descriptor names as volume categories, and read a TIFF stream
 * through FreeImage into pixel data, a header, an acquisition source, a descriptor and a take
 * type. Other helpers derive a classic take type, an anatomic region or a manufacturer check from
 * the header of a DICOM reader. GetFixedBitmap is the main path: it decodes once, reads the TIFF
 * tags, and then branches on whether the file is an Evvovik TIFF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using FreeImageAPI;
using System.Linq;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage
{
    public static class CommonLoadSaveTools
    {
        /// <summary>
        /// Get null terminated string from raw bytes
        /// </summary>
        public static string GetCleanStringFromRawBytes(this byte[] rawBytes)
        {
            // Null input gives an empty string rather than null, so callers can chain further
            // string calls on the result.
            if (rawBytes == null)
            {
                return String.Empty;
            }
            // The bytes are decoded with the current encoding and then cut at the first NUL. For
            // example, bytes for "AB" followed by two zero bytes give "AB".
            var tmpString = EncodingHelper.GetCurrentEncoding().GetString(rawBytes);

            if (tmpString.IndexOf('\0') == -1)
            {
                return tmpString;
            }
            return tmpString.Substring(0, tmpString.IndexOf('\0')); // remove trailing NULLs
        }

        public static string GetXRayParams(this AcquisitionInfoS42 that)
        {
            // A missing record or orientation marker gives an empty parameter string.
            if (that == null || that.OrientationMarker == null)
            {
                return string.Empty;
            }
            var lrMarker = GetLRMarker(that.OrientationMarker);

            // For example, a logical position of 1 with LR mark L gives "M,0:1=L".
            return string.Format("M,{0}", lrMarker);
        }

        private static string GetLRMarker(OrientationMarkerS41 orientationMarkerS41)
        {
            // A,PX:1=5,B,PX:2=7,M,left:1=L
            int maskIndex = 0;
            // The enum value is written as its number, and the mask index here is always 0.
            int logicalPosition = (int)orientationMarkerS41.LogicalPosition;
            var lrMark = orientationMarkerS41.LRMark;
            return string.Format("{0}:{1}={2}", maskIndex, logicalPosition, lrMark);
        }

        public static string GetXRayParams(this SupplementalData that)
        {
            // The field is cut at its first zero byte. With no zero byte, the whole array is
            // decoded.
            var szXRayParam = that.SzXRayParam;
            if (szXRayParam == null)
            {
                return string.Empty;
            }
            var par = Array.IndexOf(szXRayParam, (byte)0);
            if (par < 0)
            {
                par = szXRayParam.Length;
            }
            return EncodingHelper.GetCurrentEncoding().GetString(szXRayParam, 0, par);
        }

        public static string GetAutoCorr(this SupplementalData supp)
        {
            var autoCorr = supp.SzAutoCorr;
            if (autoCorr == null)
            {
                return string.Empty;
            }
            var par = Array.IndexOf(autoCorr, (byte)0);
            if (par < 0)
            {
                par = autoCorr.Length;
            }
            // Unlike the other fields, this one is decoded with code page 850 rather than the
            // current encoding.
            return Encoding.GetEncoding("ibm850").GetString(autoCorr, 0, par);
        }

        public static bool IsVolumeCategory(string givenDescriptor)
        {
            // This is a case-insensitive prefix test: "XRay3D.Volume.CBCT" is a volume category,
            // while "XRay3D.Projection" is not.
            var categoryName = givenDescriptor.ToUpper();
            return categoryName.StartsWith("XRAY3D.VOLUME")
                   || categoryName.StartsWith("XRAY3D.MAINVOLUME");
        }

        /// <summary>
        /// Get a bitmap with data from a raw bitmap. Do not use for JPEG/PNG tif images
        /// </summary>
        /// <param name="memoryStream"></param>
        /// <param name="tags"></param>
        /// <param name="pixelData"></param>
        /// <param name="header"></param>
        /// <param name="rawInfo"></param>
        /// <param name="descriptor"></param>
        /// <param name="classicTakeType"></param>
        /// <param name="forceEvvovikTiff">Assume that received tiff is from EvvovikTiff namespace</param>
        public static void GetFixedBitmap(MemoryStream memoryStream, out List<FreeImageTiffTag> tags, out byte[] pixelData,
            out RasterImageHeader header, out AcquisitionInfoSource rawInfo, out string descriptor, out string classicTakeType, bool forceEvvovikTiff = false)
        {
            // hasError is set by FreeImage's message event only while the bitmap is being decoded.
            // The handler is detached right after construction.
            bool hasError = false;
            bool isOJpg = false;
            OutputMessageFunction outputMessageFunction = (format, message) => { hasError = true; };
            FreeImageEngine.Message += outputMessageFunction;
            using (var bitmap = new FreeImageBitmap(memoryStream))
            {
                // Detaching here keeps later FreeImage messages, raised while reading tags or
                // pixels, from setting hasError.
                FreeImageEngine.Message -= outputMessageFunction;
                // GetBuffer can return more bytes than the stream holds, so the stream length is
                // passed along to every reader.
                var data = memoryStream.GetBuffer();
                var length = (int)memoryStream.Length;
                var currEncoding = EncodingHelper.GetCurrentEncoding();
                tags = FreeImageReader.GetTiffTags(bitmap, data, currEncoding);

                // Decoder errors are tolerated only when the Software tag reports JPG compression,
                // in which case the JPG-fix loader is used below; any other error rejects the
                // data.
                if (hasError)
                {
                    isOJpg = IsOjpeg(tags);
                    if (!isOJpg)
                    {
                        throw new Exception("Invalid data");
                    }
                }

                // On the Evvovik path, the supplemental and macro blocks are read from the raw
                // bytes, and the take type is taken from the supplemental block; the descriptor is
                // then derived from that take type.
                if (forceEvvovikTiff || FreeImageReader.IsEvvovikTiff(tags))
                {
                    var supp = EvvovikTiffReader.GetTiffSupplemental(data, length);
                    var macros = EvvovikTiffReader.GetTiffMacros(data, length);
                    rawInfo = new AcquisitionInfoSource(new EvvovikTiffRawInfo(tags, supp, macros));
                    classicTakeType = supp.SzTakeType.GetCleanStringFromRawBytes();
                    descriptor = GetDescriptor(bitmap, classicTakeType);
                    // The stream is rewound because the JPG-fix loader receives the stream itself
                    // after FreeImage has consumed it.
                    memoryStream.Position = 0L; //loading has been done
                    var imageData = isOJpg ? // OJpeg fix
                        FreeImageReader.LoadRasterImageDataAndHeaderWithJpgFix(bitmap, tags, memoryStream)
                        : FreeImageReader.LoadRasterImageDataAndHeader(bitmap);
                    pixelData = imageData.Item1;
                    header = imageData.Item2;
                    return;
                }

                // Non-Evvovik TIFFs carry no raw record, so an empty acquisition info is used and
                // the descriptor comes only from the pixel format.
                rawInfo = new AcquisitionInfoSource(new AcquisitionInfo());
                descriptor = GetDescriptor(bitmap, null);
                var rasterImage = FreeImageReader.LoadRasterImageDataAndHeader(bitmap);
                pixelData = rasterImage.Item1;
                header = rasterImage.Item2;
                // Non-Evvovik TIFFs have no classic take type.
                classicTakeType = null;
            }
        }

        /// <summary>
        /// The tag text is parsed as an invariant-culture integer: "512" gives 512, while "70000",
        /// "-1" or non-numeric text give null.
        /// </summary>
        public static ushort? ToShort(this FreeImageTiffTag tag)
        {
            ushort val;
            if (!ushort.TryParse(tag.TagValue, System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out val))
            {
                return null;
            }
            return val;
        }

        private static string GetDescriptor(FreeImageBitmap bitmap, string classicTakeType)
        {
            // A take type that maps to a volume category is reported as "XRay3D.Projection". When
            // no logical name comes back, the pixel format decides: colour images become
            // "Image2D.ColorPhoto" and grayscale images become "XRay2D".
            var descriptorName = DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(classicTakeType, string.Empty);
            if (descriptorName != null)
            {
                if(IsVolumeCategory(descriptorName))
                {
                    return "XRay3D.Projection";
                }
                return descriptorName;
            }
            return !FreeImageReader.IsGrayScale(FreeImageReader.GetMappedPixelFormat(bitmap)) ? "Image2D.ColorPhoto" : "XRay2D";
        }

        private static bool IsOjpeg(List<FreeImageTiffTag> tiffTags)
        {

            // Compression is read from the Software tag's text through XGSoftwareString, and only
            // "JPG", in any letter case, counts as old-style JPEG.
            var softTag = tiffTags.Find(t => t.TagKey == "Software");
            var softStr = new XGSoftwareString(softTag.TagValue);
            return softStr.Compression.ToUpper() == "JPG";
        }

        /// <summary>
        /// Names that are not volume categories are replaced by "XRay3D.Volume", while volume names
        /// and null pass through unchanged. For example, "XRay2D" becomes "XRay3D.Volume".
        /// </summary>
        public static string TryPreventVolumeLogicalName(this string descriptorLogicalName)
        {
            if (descriptorLogicalName == null)
            {
                return null;
            }

            if (!IsVolumeCategory(descriptorLogicalName))
            {
                return "XRay3D.Volume";
            }
            return descriptorLogicalName;
        }

        public static string TryGetClassicTypeFromModality(DicomReader dicomHeaderReader)
        {
            // DICOM modality IO (intra-oral) maps to "XI" and PX (panoramic) to "XP"; any other
            // modality gives null.
            switch (dicomHeaderReader.DicomMediaInfo.Modality)
            {
                case "IO":
                    return "XI";  // fallback if nothing else found
                case "PX":
                    return "XP";
                default:
                    return null;
            }

        }

        public static string TryGetClassicRegionFromAnatomicStructureSequence(DicomReader dicomHeaderReader)
        {
            // Regions are derived only for intra-oral studies, and only the first converted region
            // is used.
            if (dicomHeaderReader.DicomMediaInfo.Modality != "IO")
            {
                return null;
            }

            var regions =
                Tools.AnatomicRegionConverter.GetClassicRegionsFromDicom(dicomHeaderReader);
            if (regions == null)
            {
                return null;
            }
            return regions.First();
        }

        public static bool HasEvvovikManufacturer(DicomReader dicomReader)
        {
            var manufacturer = dicomReader.DicomMediaInfo.Manufacturer;
            // This is a case-insensitive prefix test on the manufacturer; a missing manufacturer
            // gives false.
            return manufacturer != null && manufacturer.ToUpper().StartsWith("EVVOVIK");
        }
    }
}
