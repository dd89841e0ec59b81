/*
 * Converts the raw info of an Evvovik TIFF image into an AcquisitionInfo. General data comes first
 * from the standard Make, Model, Software and DateTime tags. The supplemental block then adds the
 * take type and x-ray parameters, and the private NG tags add filter settings, a fallback
 * acquisition time and dose. Shared RawInfoToAcquisitionInfoConverter helpers build the
 * orientation markers, the auto-correction model and the media-frame configuration. Spatial volume
 * data is added only when a LibParams element is passed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class EvvovikTiffRawInfoConverter
    {
        public static AcquisitionInfo ConvertToAcquisitionInfo(this EvvovikTiffRawInfo evvovikTiffRawInfo, XElement libParamsTag)
        {
            // The general info must exist before ProcessEvvovikPrivateTag runs, because that call
            // fills AcquisitionDateTime only when the TIFF DateTime tag produced none.
            var general = BuildGeneralAcquisitionInfo(evvovikTiffRawInfo.TiffTags);

            string takeTypeString = evvovikTiffRawInfo.EvvovikSupplemental.SzTakeType.GetCleanStringFromRawBytes();
            string regio = ClassicTakeTypeHelper.GetRegio(takeTypeString);
            string type = ClassicTakeTypeHelper.GetType(takeTypeString);
            general.SetClassicTakeType(type, regio);

            // The same dictionary is reused for the orientation markers below, where its LRMarking
            // and ProgramId entries decide the result.
            IDictionary<string, string> dicomParamsDictionary = evvovikTiffRawInfo.EvvovikSupplemental.GetXRayParams().GetDicomTagData();
            general.SetOrAddValues(dicomParamsDictionary);

            var softwareTag = evvovikTiffRawInfo.TiffTags.Find(t => t.TagKey == "Software");
            var software = new XGSoftwareString(softwareTag.TagValue);

            NgProperties ngDevicePluginData = ConvertTools.GetNgProperties(evvovikTiffRawInfo.TiffTags);

            var ngSettingsFilterHandle = RawInfoToAcquisitionInfoConverter.ProcessEvvovikPrivateTag(general, 
                                                                                           ngDevicePluginData.NgDevicePluginData,
                                                                                           ngDevicePluginData.NgDoseValues);

            var orientationMarkers = RawInfoToAcquisitionInfoConverter.ParseOrientationMarkers(evvovikTiffRawInfo.TiffTags.Find(t => t.TagKey == "ImageWidth").ToShort(),
                                                                                      regio, type, dicomParamsDictionary, software).ToList();

            string autoCorrString = evvovikTiffRawInfo.EvvovikSupplemental.GetAutoCorr();
            VolumeSpecificAcquisitionInfo volumeSpecificAcquisitionInfo = null;
            // Without a LibParams element, no volume-specific info is attached and the result
            // carries null in its place.
            if (libParamsTag != null)
            {
                volumeSpecificAcquisitionInfo = new VolumeSpecificAcquisitionInfo(RawInfoToAcquisitionInfoConverter.BuildSpatialInformationFromLibParams(libParamsTag), null);
            }
            // Filters from the post-processing XML are applied only when the software string's
            // State is '.'. Brightness and contrast are passed as null so that they are read from
            // that XML.
            return new AcquisitionInfo(general,
                                            RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(ngDevicePluginData.NgPostProcessing,
                                                                                                             software.State == ".", null, null), orientationMarkers,
                RawInfoToAcquisitionInfoConverter.ParseAutoCorr(autoCorrString), ngSettingsFilterHandle, volumeSpecificAcquisitionInfo, null);
        }

        /// <summary>
        /// Reads the producer, hardware and acquisition time from the tags; the driver text is the
        /// software string's Logo and Version joined by one space.
        /// </summary>
        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(System.Collections.Generic.List<FreeImageTiffTag> tiffTags)
        {
            var softwareTag = tiffTags.Find(t => t.TagKey == "Software");
            var software = new XGSoftwareString(softwareTag.TagValue);

            return new GeneralAcquisitionInfo()
                   {
                       Producer = tiffTags.Find(t => t.TagKey == "Make").TagValue,
                       Hardware = tiffTags.Find(t => t.TagKey == "Model").TagValue,
                       AcquisitionDriver = software.Logo + " " + software.Version,
                       AcquisitionDateTime = tiffTags.TryGetAcquisitionDateTime()
                   };
        }

        /// <summary>
        /// Returns null when the DateTime tag is empty or not in the TIFF form 'yyyy:MM:dd
        /// HH:mm:ss', with colons in the date part. A parsed value has DateTimeKind.Unspecified.
        /// </summary>
        private static DateTime? TryGetAcquisitionDateTime(this System.Collections.Generic.List<FreeImageTiffTag> tiffTags)
        {
            var dateTimeTag = tiffTags.Find(t => t.TagKey == "DateTime");
            if (string.IsNullOrEmpty(dateTimeTag.TagValue))
                return null;
            DateTime result;
            if (DateTime.TryParseExact(dateTimeTag.TagValue, "yyyy:MM:dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out result))
                return result;
            return null;
        }
    }
}
