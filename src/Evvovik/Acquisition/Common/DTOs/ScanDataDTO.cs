using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.DTOs
{
    /// <summary>
    /// Scan data stored with a scan, first version. The migration reads it back as
    /// DTOsCurrent.ScanDataDTO through XML.
    /// </summary>
    [Serializable]
    public class ScanDataDTO
    {
        public ScanDataDTO()
        {
            Version = 1.0;
        }

        #region Dummy
        //
        // The name space of this DTO
        //
        public static string NAMESPACE = "FFPan.ScanDataDTO";
        //
        // For storage in DB persistent meta key value
        //
        public static string METADATA_KEY = "Evvovik.Acquisition.Common.DTOs.ScanDataDTO";
        #endregion

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }
    }
}
