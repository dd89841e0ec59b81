/*
 * Turns an AcquisitionRawInfo, a list of key/value pairs, into an IAcquisitionInfo. Every value is
 * read through Find, which returns null for a missing key. ConvertToAcquisitionInfo first builds
 * the general part: producer, hardware, driver string, timestamp and take type. It then merges in
 * the DICOM tag data parsed from the "XRayParam" entry. Only after that is the general part passed
 * on to build the private-tag data, orientation markers, media frame configuration,
 * auto-correction and volume data. Volume data is added only when "NGDataDescription" holds XML
 * with an FBPParams/LibParams element.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class AcquisitionRawInfoConverter
    {
        public static IAcquisitionInfo ConvertToAcquisitionInfo(this AcquisitionRawInfo acquisitionRawInfo)
        {
            var general = BuildGeneralAcquisitionInfo(acquisitionRawInfo);
            // The parsed "XRayParam" values are used twice: they are merged into general here and
            // passed again to the orientation-marker parsing below.
            var acquisitionValues = Find(acquisitionRawInfo, "XRayParam").GetDicomTagData();
            // The merge has to happen before general is handed to ProcessEvvovikPrivateTag and to
            // the final AcquisitionInfo, so that both receive the merged values.
            general.SetOrAddValues(acquisitionValues);
            var classicAcquisition = RawInfoToAcquisitionInfoConverter.ProcessEvvovikPrivateTag(general,
                Find(acquisitionRawInfo, "NGDevicePluginData"), Find(acquisitionRawInfo, "NGDoseValues"));

            var xgSoftware = new XGSoftwareString(Find(acquisitionRawInfo, "SW"));
            // The null check keeps a missing "ImageWidth" as a null width. Without it,
            // Convert.ToUInt16 would turn null into 0. A value that is not a whole number from 0
            // to 65535 throws.
            var orientationMarkers =
                RawInfoToAcquisitionInfoConverter
                    .ParseOrientationMarkers(
                        Find(acquisitionRawInfo, "ImageWidth") == null
                            ? (ushort?)null
                            : Convert.ToUInt16(Find(acquisitionRawInfo, "ImageWidth")), Find(acquisitionRawInfo, "Regio"),
                        Find(acquisitionRawInfo, "Type"), acquisitionValues, xgSoftware).ToList();
            var volumeSpecificAcquisitionInfo = TryGetVolumeSpecificAcquisitionInformation(acquisitionRawInfo, general);

            return new AcquisitionInfo(general,
                RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(
                    Find(acquisitionRawInfo, "NGPostProcessing"), true), orientationMarkers,
                RawInfoToAcquisitionInfoConverter.ParseAutoCorr(Find(acquisitionRawInfo, "AutoCorr")),
                classicAcquisition, volumeSpecificAcquisitionInfo);
        }

        /// <summary>
        /// Returns null in two cases: "NGDataDescription" is missing or empty, or the parsed XML
        /// has no FBPParams/LibParams element. When there are several LibParams elements, only the
        /// first is used.
        /// </summary>
        private static VolumeSpecificAcquisitionInfo TryGetVolumeSpecificAcquisitionInformation(AcquisitionRawInfo acquisitionRawInfo,
            GeneralAcquisitionInfo generalAcquisitionInfo)
        {
            var ngDeviceData = Find(acquisitionRawInfo, "NGDataDescription");
            if (string.IsNullOrEmpty(ngDeviceData))
            {
                return null;
            }

            var libParams =
                XDocumentUtil.SaveParse(ngDeviceData).Elements("FBPParams").Elements("LibParams").FirstOrDefault();
            if (libParams == null)
            {
                return null;
            }

            return new VolumeSpecificAcquisitionInfo(RawInfoToAcquisitionInfoConverter.BuildSpatialInformationFromLibParams(libParams));
        }

        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(AcquisitionRawInfo acquisitionRawInfo)
        {
            var xgSoftware = new XGSoftwareString(Find(acquisitionRawInfo, "SW"));
            
            // Region and take type are not set in the initializer; SetClassicTakeType sets them
            // afterwards from the raw "Type" and "Regio" entries.
            var general = new GeneralAcquisitionInfo
            {
                Producer = Find(acquisitionRawInfo, "Make"),
                Hardware = Find(acquisitionRawInfo, "HW"),
                AcquisitionDriver = xgSoftware.Logo + " " + xgSoftware.Version,
                AcquisitionDateTime = TryGetAcquisitionDateTime(acquisitionRawInfo)
            };
            general.SetClassicTakeType(Find(acquisitionRawInfo, "Type"), Find(acquisitionRawInfo, "Regio"));
            return general;
        }

        /// <summary>
        /// A missing or unparsable "TimeStamp" gives null instead of an exception. Parsing uses the
        /// invariant culture, so the result does not depend on the machine's locale.
        /// </summary>
        private static DateTime? TryGetAcquisitionDateTime(AcquisitionRawInfo acquisitionRawInfo)
        {
            DateTime? acquisitionDateTime = null;
            var dateString = Find(acquisitionRawInfo, "TimeStamp");
            DateTime parsedDate;
            if (dateString != null &&
                DateTime.TryParse(dateString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None,
                    out parsedDate))
            {
                acquisitionDateTime = parsedDate;
            }

            return acquisitionDateTime;
        }

        /// <summary>
        /// Linear search that returns the value of the first pair whose key matches exactly
        /// (ordinal, case-sensitive); later duplicates are ignored. It returns null when nothing
        /// matches, so every caller must handle null.
        /// </summary>
        public static string Find(AcquisitionRawInfo acquisitionRawInfo, string key)
        {
            var tuple = acquisitionRawInfo.AcquisitionData.Find(it => it.Item1 == key);
            if (tuple == null)
            {
                return null;
            }
            return tuple.Item2;
        }
    }
}
