/*
 * Builds the tag list and the fixed-layout supplemental block of an Evvovik TIFF for a media base
 * model being exported. A gatherer chosen by runtime type first turns the model's acquisition raw
 * info into XgAcquisitionData, and both builders read that object. BuildTags also appends elements
 * to its ExtensionTag before serializing it into the private tag. With anonymize set, the patient
 * name, birth date, attending doctor and indicating doctor are left out.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff {

    /// <summary>
    /// Convert various kind of raw infos to a EvvovikTiffRawInfo
    /// </summary>
    public static class RawInfoToEvvovikTiffConverter {

        public static EvvovikTiffRawInfo ConvertToEvvovikTiffRawInfo(this IMediaBaseModel mediaBaseModel, bool anonymize, bool? lrMarkerPresent) {

            var rawInfoForExportOrg = mediaBaseModel.GetAcquisitionRawInfo();
            var result = GatherXgAcquisitionData(rawInfoForExportOrg, mediaBaseModel, lrMarkerPresent);
            return new EvvovikTiffRawInfo(BuildTags(mediaBaseModel, anonymize, result), BuildSupplementalData(mediaBaseModel, anonymize, result), new byte[0]);
        }

        /// <summary>
        /// Picks the gatherer by runtime type in the order shown. A null rawInfo matches no
        /// pattern, so it throws just like an unknown type. Only the AcquisitionInfoS42 gatherer
        /// also receives the model.
        /// </summary>
        public static XgAcquisitionData GatherXgAcquisitionData(object rawInfo, IMediaBaseModel mediaBaseModel, bool? hasLrMarker) {

            if (rawInfo is EvvovikTiffRawInfo evvovikTiffRawInfo) {
                return EvvovikTiffRawInfoGatherer.GatherXgAcquisitionData(evvovikTiffRawInfo, hasLrMarker);
            }
            
            if (rawInfo is DicomRawInfo dicomRawInfo) {
                return DicomRawInfoGatherer.GatherXgAcquisitionData(dicomRawInfo, hasLrMarker);
            }
            
            if (rawInfo is AcquisitionRawInfo acquisitionRawInfo) {
                return AcquisitionRawInfoGatherer.GatherXgAcquisitionData(acquisitionRawInfo, hasLrMarker);
            }
            
            if (rawInfo is AcquisitionInfoS42 acquisitionInfoS42) {
                return AcquisitionInfoS42Gatherer.GatherXgAcquisitionData(acquisitionInfoS42, mediaBaseModel, hasLrMarker);
            }
            
            throw new NotImplementedException("Unknown RawInfo format");
        }

        /// <summary>
        /// Fills fixed-width byte fields, and each text field is zero-padded to its width. A blank
        /// value, or the attending doctor's last name when anonymizing, becomes an all-zero field
        /// of that width.
        /// </summary>
        private static SupplementalData BuildSupplementalData(IMediaBaseModel mediaBaseModel, bool anonymize, XgAcquisitionData partsSupplementalDataParts) {
            var supplementalData = new SupplementalData {
                SzExtID = new byte[21], // unused
                UdwIntID = 0,           // unused      4 Byte   
                UdwTakeID = 0,          // unused      4 Byte
                RgchReserved = new byte[32],  // unused     32 Byte   
                RgchHeadEnd = new byte[] { 0x0D, 0x0A }
            }; // ends with 0x0D 0x0A

            var encoding = EncodingHelper.GetCurrentEncoding();
            supplementalData.SzVersion = encoding.GetBytes("STF100\0");     // 7 Byte
            var treat = mediaBaseModel.RootNode.Patient.AttendingDoctorModel?.LastName; // 13
            supplementalData.SzTreat = string.IsNullOrWhiteSpace(treat) || anonymize ? new byte[13] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(treat), 13);
            var xRayParams = partsSupplementalDataParts.XRayParams; // 196
            supplementalData.SzXRayParam = string.IsNullOrWhiteSpace(xRayParams) ? new byte[196] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(xRayParams), 196);
            var autoCorr = partsSupplementalDataParts.AutoCorr; // 96
            supplementalData.SzAutoCorr = string.IsNullOrWhiteSpace(autoCorr) ? new byte[96] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(autoCorr), 96);

            // The take type always goes through the buffer helper, so at most 4 of its bytes are
            // kept.
            var takeType = mediaBaseModel.GetEffectiveClassicTakeType(true);              // 5
            supplementalData.SzTakeType = CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(takeType), 5);

            return supplementalData;
        }

        /// <summary>
        /// Copies at most limit minus one bytes into a zeroed array, so the last byte always stays
        /// zero. For limit 13, a 5-byte name fills bytes 0 to 4 and leaves bytes 5 to 12 zero. A
        /// 20-byte name is cut to 12 bytes plus the terminator.
        /// </summary>
        private static byte[] CreateLimitedZeroTerminatedBuffer(byte[] source, int limit) {

            var result = new byte[limit];
            var count = Math.Min(source.Length, limit-1);
            Array.Copy(source, 0, result, 0, count);
            return result;
        }

        /// <summary>
        /// Tags are added in a fixed sequence. The extension XML is serialized last, after the
        /// responsible, dose and request-reason elements have been appended to
        /// gathered.ExtensionTag; any element added to it after that would not reach the file.
        /// </summary>
        private static List<FreeImageTiffTag> BuildTags(IMediaBaseModel mediaBaseModel, bool anonymize, XgAcquisitionData gathered) {

            var result = new List<FreeImageTiffTag>();

            AddTag(result, (ushort) 296, "ResolutionUnit", "3");
            AddTag(result, (ushort) 270, "ImageDescription", "    ");
            AddTag(result, (ushort) 285, "PageName", string.Empty);

            AddTag(result, (ushort) 316, "HostComputer", Dns.GetHostName());

            // This is the TIFF DateTime format: 19 characters, or 20 bytes with the terminating
            // NUL.
            var dateTimeString = mediaBaseModel.CreationTimeStamp.ToString("yyyy:MM:dd HH:mm:ss");
            result.Add(new FreeImageTiffTag((ushort) 306, "DateTime", FreeImageTiffTag.FI_TagType.FreeImage_ASCII, dateTimeString)); // 20 Byte

            var order = mediaBaseModel.TryGetOrderFromTree();
            // Skipped when anonymizing, so neither the patient's identity nor the indicating
            // doctor appears in the tags or the extension XML. A patient without a birth date
            // gives "Last@First@".
            if (!anonymize) { // PatientenName wird zu "LASTNAME@FIRSTAME@YYYY:MM:DD
                var patientModel = mediaBaseModel.RootNode.Patient;
                var birthDateWithFallback = patientModel.BirthDate?.ToString("yyyy:MM:dd") ?? string.Empty;
                var documentName = $"{patientModel.LastName}@{patientModel.FirstName}@{birthDateWithFallback}";
  
                AddTag(result, (ushort) 269, "DocumentName", documentName);

                var indicatingDoctorFullName = order?.IndicatingDoctor?.FullName ?? string.Empty;// 33
                AddTag(result, (ushort) 315, "Artist", indicatingDoctorFullName);
                if (!string.IsNullOrEmpty(indicatingDoctorFullName)) {
                    gathered.ExtensionTag.Add(new XElement("NGResponsible", new XAttribute("data", indicatingDoctorFullName)));
                }
            }

            // Values missing from the gathered data fall back to "Evvovik" for Make and to empty
            // strings for Model and Software.
            AddTag(result, (ushort) 271, "Make", gathered.Make ?? "Evvovik");
            AddTag(result, (ushort) 272, "Model", gathered.Hw ?? string.Empty);
            AddTag(result, (ushort) 305, "Software", gathered.Sw ?? string.Empty);

            var doseValuesXml = ConvertTools.FillNgDoseValuesXml(mediaBaseModel, new XElement("DOSEVALUES"));
            // Added unconditionally. The Evvovik TIFF gatherer strips any NGDoseValues it read, so
            // a re-exported file carries only this fresh element.
            gathered.ExtensionTag.Add(new XElement("NGDoseValues", new XAttribute("data", doseValuesXml)));
            var requestReason = order?.Reason; // 32
            if (!string.IsNullOrWhiteSpace(requestReason)) {
                gathered.ExtensionTag.Add(new XElement("NGRequestReason", new XAttribute("data", requestReason)));
            }

            var evvovikPrivateTagXmlVal = gathered.ExtensionTag.ToString();
            AddTag(result, (ushort) 65001, "EvvovikPrivateTag", evvovikPrivateTagXmlVal);
            return result;
        }

        private static void AddTag(ICollection<FreeImageTiffTag> tiffTags, ushort tagId, string tagName, string tagValue) {
            tiffTags.Add(new FreeImageTiffTag(tagId, tagName, FreeImageTiffTag.FI_TagType.FreeImage_ASCII, tagValue));
        }

    }
}
