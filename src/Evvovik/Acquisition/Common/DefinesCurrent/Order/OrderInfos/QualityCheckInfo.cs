/*
 * Holds one quality check's results for XML serialization: report and check IDs, the check type,
 * result and report bytes, an image container and TIFF bytes. The constructor stamps Version 2 on
 * every new instance.
 */
using System;
using Evvovik.Acquisition.Common.Defines;
using System.Xml;
using System.Xml.Serialization;
using Evvovik.Acquisition.Common.Defines.Media;

namespace Evvovik.Acquisition.Common.DefinesCurrent.Order.OrderInfos
{
    [Serializable]
    public class QualityCheckInfo
    {
        /// <summary>
        /// Identifier used in persitent meta data and to identify the struct(and the range of its elements) in the stream
        /// </summary>
        [XmlElement(ElementName = "METADATA_KEY")]
        public static readonly string METADATA_KEY = "OPSL_QualityCheckInfo"; 

        public QualityCheckInfo()
        {
            // XmlSerializer runs this constructor before it assigns element values, so XML without
            // a Version element still deserializes as 2.
            Version = 2;
        } 

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; } //!< @see GetCurrentVersion()

        /// <summary>
        /// Nullable, so it stays null unless the XML or a caller supplies a value.
        /// </summary>
        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion { get; set; }

        [XmlElement(ElementName = "ReportId")]
        public Guid ReportId { get; set; }
        [XmlElement(ElementName = "QualityCheckId")]
        public Guid QualityCheckId { get; set; }
        [XmlElement(ElementName = "QualityCheckType")]
        public QualityCheckType QualityCheckType { get; set; }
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
