/*
 * Reads acquisition details out of an existing Evvovik TIFF so they can be carried into a new
 * export. X-ray parameters and auto-correction come from the supplemental block. Make, model and
 * software come from TIFF tags, and the software string is rebuilt with the LR marker flag. The
 * EXTENSION XML comes from the private tag, with its dose values stripped.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff {

    public static class EvvovikTiffRawInfoGatherer {
        public static XgAcquisitionData GatherXgAcquisitionData(EvvovikTiffRawInfo evvovikTiffRawInfo, bool? hasLrMarker) {

            var software = TryTag(evvovikTiffRawInfo.TiffTags, "Software");

            return new XgAcquisitionData(
                CommonLoadSaveTools.GetXRayParams(evvovikTiffRawInfo.EvvovikSupplemental),
                CommonLoadSaveTools.GetAutoCorr(evvovikTiffRawInfo.EvvovikSupplemental),
                TryTag(evvovikTiffRawInfo.TiffTags, "Make"),
                XGSoftwareString.CreateSwStringForClassicExport(software, true, hasLrMarker),
                TryTag(evvovikTiffRawInfo.TiffTags, "Model"),
                CreateExtensionTag(evvovikTiffRawInfo)
            );
        }

        /// <summary>
        /// Falls back to an empty EXTENSION element when the private tag has none. NGDoseValues is
        /// removed because the converter's BuildTags always adds freshly computed dose values,
        /// which would otherwise appear twice.
        /// </summary>
        private static XElement CreateExtensionTag(EvvovikTiffRawInfo evvovikTiffRawInfo) {
            var extensionExportInfoOnlyExample = XDocumentUtil.DecodeXgLineBreaks(
                FreeImageReader.GetTiffTagAsString(evvovikTiffRawInfo.TiffTags, "EvvovikPrivateTag"));
            var extensionTag = XDocumentUtil
                                   .SaveParse(extensionExportInfoOnlyExample)
                                   .Element("EXTENSION") ?? new XElement("EXTENSION");

            var dosevaluesTag = extensionTag.Element("NGDoseValues");
            if (dosevaluesTag == null) {
                return extensionTag;
            }
            dosevaluesTag.Remove();
            return extensionTag;
        }

        private static string TryTag(List<FreeImageTiffTag> sourceTags, string make) {
            // The make parameter works as any tag key. A tag whose value is empty or whitespace
            // yields null, so callers can apply their own fallbacks.
            var valueForMake = sourceTags.Find(t => t.TagKey == make).TagValue;
            if (!string.IsNullOrWhiteSpace(valueForMake)) {
                return valueForMake;
            }
            return null;
        }
    }
}
