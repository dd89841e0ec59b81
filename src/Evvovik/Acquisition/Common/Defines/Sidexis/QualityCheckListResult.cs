/*
 * Describes one entry of a quality check list for XML exchange. It holds its own id, the quality
 * check it belongs to, device IP, name, date, modality, check type, interval text and whether it
 * is an acceptance check. Constancy is derived as the opposite of acceptance rather than stored.
 */
using System;
using System.Xml.Serialization;


namespace Evvovik.Acquisition.Common.Defines.Sidexis
{
    [Serializable]
    public class QualityCheckListResult
    {
        /// <summary>
        /// NAMESPACE and METADATA_KEY are static fields holding the same text; XmlSerializer does
        /// not serialize static members, so this element mapping is not applied.
        /// </summary>
        [XmlElement(ElementName = "Namespace")]
        public static string NAMESPACE = "OPSL_QualityCheckListResult";
        public static string METADATA_KEY = "OPSL_QualityCheckListResult";

        [XmlElement(ElementName = "Id")]
        public Guid Id { get; set; }

        [XmlElement(ElementName = "QualityCheckId")]
        public Guid QualityCheckId { get; set; }

        [XmlElement(ElementName = "Ip")]
        public string DeviceIp { get; set; }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Date")]
        public DateTime Date { get; set; }

        [XmlElement(ElementName = "Modality")]
        public string Modality { get; set; }

        [XmlElement(ElementName = "CheckType")]
        public HARDWARE_SET_TYPE CheckType { get; set; }

        [XmlElement(ElementName = "Intervall")]
        public string Intervall { get; set; }

        [XmlElement(ElementName = "IsAcceptance")]
        public bool IsAcceptance { get; set; }

        /// <summary>
        /// With only a getter, XmlSerializer skips this property; its value is recomputed from
        /// IsAcceptance, so IsAcceptance false gives IsConstancy true.
        /// </summary>
        [XmlElement(ElementName = "IsConstancy")]
        public bool IsConstancy { get { return !this.IsAcceptance; } }

        public override string ToString()
        {
            // QualityCheckId, DeviceIp and Date are left out of this text.
            string format = "\r\nReport Id:  {0}\r\n" +
                                       "Name:  {1}\r\n" +
                                       "Modality:  {2}\r\n" +
                                       "CheckType:  {3}\r\n" +
                                       "Intervall:  {4}\r\n" +
                                       "IsAcceptance:  {5}" +
                                       "--------------------------------";
            return string.Format(format, this.Id, this.Name, this.Modality, this.CheckType,
                this.Intervall, this.IsAcceptance);
        }
    }
}
