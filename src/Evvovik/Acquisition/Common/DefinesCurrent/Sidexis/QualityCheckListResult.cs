using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.DefinesCurrent.Sidexis
{
    /// <summary>
    /// Class QualityCheckListResult that represent the result of a quality check or DIN or DAPE acceptance report.
    /// </summary>
    [Serializable]
    public class QualityCheckListResult
    {
        /// <summary>
        /// METADATA_KEY for QualityCheckListResult
        /// </summary>
        public static readonly string METADATA_KEY = "OPSL_QualityCheckListResult";

        /// <summary>
        /// Every new result starts at version 2.00 with CheckType Unknown. Id and QualityCheckId
        /// stay Guid.Empty until they are set, and Date stays DateTime.MinValue.
        /// </summary>
        public QualityCheckListResult()
        {
            Version = 2.00;
            CheckType = HARDWARE_SET_TYPE.Unknown;
        }

        /// <summary>
        /// Defines version
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }

        /// <summary>
        /// The MigratedFromVersion indicates the actual defines version before migration to current defines version
        /// </summary>
        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion { get; set; }

        /// <summary>
        /// Unique ID of this report
        /// </summary>
        [XmlElement(ElementName = "Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Unique ID of base quality check instance
        /// </summary>
        [XmlElement(ElementName = "QualityCheckId")]
        public Guid QualityCheckId { get; set; }

        /// <summary>
        /// IP address of machine executing this report
        /// </summary>
        [XmlElement(ElementName = "Ip")]
        public string DeviceIp { get; set; }

        /// <summary>
        /// name of quality check result instance
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// date and time of original creation
        /// </summary>
        [XmlElement(ElementName = "Date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Modality used for this quality check list result. E.g. CBCT, Panoramic, etc
        /// </summary>
        [XmlElement(ElementName = "Modality")]
        public string Modality { get; set; }

        /// <summary>
        /// Type of the quality check of this result.
        /// </summary>
        [XmlElement(ElementName = "CheckType")]
        public HARDWARE_SET_TYPE CheckType { get; set; }

        /// <summary>
        /// Interval (even distrubtion cycle period) expressed in months.
        /// </summary>
        [XmlElement(ElementName = "Intervall")]
        public string Intervall { get; set; }

        /// <summary>
        /// Quality check is an acceptance report when IsAcceptance = true, or a constancy report when IsAcceptance = false
        /// </summary>
        [XmlElement(ElementName = "IsAcceptance")]
        public bool IsAcceptance { get; set; }

        /// <summary>
        /// Quality Check is constancy report if IsAcceptance = false
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "IsConstancy")]
        public bool IsConstancy { get { return (!IsAcceptance); } }

        /// <summary>
        /// Quality check is DIN report if IsDin = true
        /// </summary>
        [XmlElement(ElementName = "IsDin")]
        public bool IsDin { get; set; }

        /// <summary>
        /// Builds a multi-line summary of the report for display or logging, with one field per
        /// line.
        /// </summary>
        public override string ToString()
        {
            // When CheckType is negative, the code writes the numeric value in the invariant
            // culture instead of the enum name. For example, a CheckType of -2 is written as "-2".
            string reportTypeString = CheckType >= 0
                ? CheckType.ToString()
                : ((int)CheckType).ToString(CultureInfo.InvariantCulture);
            // There is no line break before the dashed separator, so it follows the IsAcceptance
            // value directly on the same line. Intervall is written as stored, and a null Name,
            // Modality or Intervall is written as an empty string by string.Format.
            string toString = string.Format("\r\nReport Id:  {0}\r\nName:  {1}\r\nModality:  {2}\r\nCheckType:  {3}" +
                                            "\r\nIntervall:  {4}\r\nIsAcceptance:  {5}" +
                                            "--------------------------------", Id, Name,
                                            Modality, reportTypeString, Intervall, IsAcceptance);
            return toString;
        }
    }
}
