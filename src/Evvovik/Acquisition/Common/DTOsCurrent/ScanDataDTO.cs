using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.DTOsCurrent
{
    /// <summary>
    /// Current version of the ScanDataDTO; MigratedFromVersion tells a migrated record from a new one.
    /// </summary>
    [Serializable]
    public class ScanDataDTO
    {
        public ScanDataDTO()
        {
            // Set before any XML is read, so a record lacking Version reads as 2.
            Version = 2.0;
        }

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }

        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion { get; set; }
    }
}
