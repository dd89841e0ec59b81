namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Ctos Data Result Acceptance Test
    /// </summary>
    [Serializable]
    [XmlType("ReportDataResultAcceptanceTest")]
    [XmlInclude(typeof(ReportDataResultThreeDAcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultTwoDAcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultThreeDDin6868AcceptanceTest))]
    public abstract class ReportDataResultAcceptanceTest : ReportDataResult
    {
        /// <summary>
        /// Gets or sets detectability of 6x10^6 kV, ma, s.
        /// </summary>
        [XmlElement(ElementName = "KvMaSParameterDetectable")]
        public TestResult KvMaSParameterDetectable
        {
            // Each TestResult starts at its default value until it is set.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets focal spot is nominal value is 0.5 mm.
        /// </summary>
        [XmlElement(ElementName = "FocalSpotNominalValueIs0_5")]
        public TestResult FocalSpotNominalValueIs05
        {
            // The XML element name keeps the underscore ("0_5") while the property name drops it.
            // Renaming either changes the stored format differently.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets total filtration.
        /// </summary>
        [XmlElement(ElementName = "TotalFiltration")]
        public string TotalFiltration
        {
            // Kept as free text rather than a number, so units are part of the stored value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets localizer light beam is in order.
        /// </summary>
        [XmlElement(ElementName = "LighLocalizerOk")]
        public TestResult LighLocalizerOk
        {
            // The element and property both use the spelling "LighLocalizerOk". Changing it breaks
            // reading existing files.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets X-Ray device was installed to the regulatory requirements.
        /// </summary>
        [XmlElement(ElementName = "DeviceInstalledOk")]
        public TestResult DeviceInstalledOk
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets manufacturers adjustment tools are available on site.
        /// </summary>
        [XmlElement(ElementName = "AdjustmentToolsPresent")]
        public TestResult AdjustmentToolsPresent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets diaphragms for pan and cephalometric field are adjusted as manufacturer's instructions.
        /// </summary>
        [XmlElement(ElementName = "DiaphragmAdjustmentOk")]
        public TestResult DiaphragmAdjustmentOk
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets no disturbing emission of light.
        /// </summary>
        [XmlElement(ElementName = "NoPhantomLight")]
        public TestResult NoPhantomLight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets dose display is firmly legible.
        /// </summary>
        [XmlElement(ElementName = "DoseDisplayReadable")]
        public TestResult DoseDisplayReadable
        {
            get;
            set;
        }

        /// <summary>
        /// The footer.
        /// </summary>
        [XmlElement(ElementName = "Footer")]
        public ReportFooter Footer = new ReportFooter();
    }
}
