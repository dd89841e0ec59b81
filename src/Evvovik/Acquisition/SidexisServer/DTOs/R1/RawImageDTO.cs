using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.SidexisServer.DTOs.R1
{
    /// <summary>
    /// Only one RawImage may be saved/loaded in each record, it can be serialized latin to/from XML 
    /// </summary> 
    public class RawImageDTO
    {
        /// <summary>
        /// Not marked XmlIgnore, so unlike the current form this list is written to the XML, with
        /// each entry base64-encoded.
        /// </summary>
        public List<byte[]> RawDataCorrected { get; set; }

        public void AddCorrectedRawData(byte[] correctedRawDataStream)
        {
            // The list starts null and is created on the first add.
            if (RawDataCorrected == null)
            {
                RawDataCorrected = new List<byte[]>();
            }
            RawDataCorrected.Add(correctedRawDataStream);
        }

        public RawImageDTO()
        {

        }

        /// <summary>
        /// Persistent namespace can be changed by each new data dummy
        /// </summary>
        public static string NAMESPACE = "FFPan.RawImageDTO";

        /// <summary>
        /// Persistent namespace can be changed by each new data dummy
        /// </summary>
        public static string METADATA_KEY = "Evvovik.Acquisition.SidexisServer.DTOs.RawImageDTO";
    }
}
