using System;
using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Common.Defines.Media;
using System.Xml;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Order.R1
{
    /// <summary>
    /// Meta data for several order relevant DTO or struct elements, here data is relative to the reports 
    /// </summary>
    [Serializable]
    public class QualityCheckInfo
    {
        [XmlElement(ElementName = "Namespace")]
        public static string NAMESPACE = "OPSL_QualityCheckInfo";

        /// <summary>
        /// Identifier used in persitent meta data and to identify the struct(and the range of its elements) in the stream
        /// </summary>
        [XmlElement(ElementName = "METADATA_KEY")]
        public static string METADATA_KEY = "OPSL_QualityCheckInfo"; 

        // Read from RC
        [XmlElement(ElementName = "ReportId")]
        public Guid ReportId;

        /// <summary>
        /// These are public fields rather than properties. XmlSerializer handles both, and the
        /// element names match those of the current QualityCheckInfo, so the same XML elements map
        /// onto either form.
        /// </summary>
        [XmlElement(ElementName = "QualityCheckId")]
        public Guid QualityCheckId;

        [XmlElement(ElementName = "QualityCheckType")]
        public QualityCheckType QualityCheckType;

        /// <summary>
        /// Unlike the current form, Version is not set here, so a record without a Version element
        /// reads as 0.
        /// </summary>
        public QualityCheckInfo()
        {
        }

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; } //!< @see GetCurrentVersion()

        [XmlElement(ElementName = "DataResult")]
        public byte[] DataResult { get; set; }
        [XmlElement(ElementName = "Report")]
        public byte[] Report { get; set; }
        [XmlElement(ElementName = "ImageContainer")]
        public ImageContainer ImageContainer { get; set; }
        [XmlElement(ElementName = "TiffImage")]
        public byte[] TiffImage { get; set; }
    }
}
