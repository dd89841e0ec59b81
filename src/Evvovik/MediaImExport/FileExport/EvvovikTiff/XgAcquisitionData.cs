/*
 * Carries the acquisition values gathered from any raw info format to the TIFF tag and
 * supplemental builders, with each property set once in the constructor.
 */
using System.Xml.Linq;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff {
    public class XgAcquisitionData {

        public XgAcquisitionData(string xRayParams, string autoCorr, string make, string sw, string hw, XElement extensionTag) {
            XRayParams = xRayParams;
            AutoCorr = autoCorr;
            Make = make;
            Sw = sw;
            Hw = hw;
            ExtensionTag = extensionTag;
        }

        public string XRayParams { get; }

        public string AutoCorr { get; }

        public string Make { get; }

        public string Sw { get; }

        public string Hw { get; }

        /// <summary>
        /// The reference is fixed but the element is not: BuildTags appends elements to it before
        /// serializing.
        /// </summary>
        public XElement ExtensionTag { get; }
    }
}
