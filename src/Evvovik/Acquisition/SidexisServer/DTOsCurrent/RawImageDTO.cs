using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.SidexisServer.DTOsCurrent
{
    /// <summary>
    /// Only one RawImage may be saved/loaded in each record, it can be serialized latin to/from XML 
    /// </summary> 
    public class RawImageDTO
    {

        public RawImageDTO()
        {
            // Set before any XML is read, so a record lacking Version reads as 2.
            Version = 2;
            // RawDataCorrected carries XmlIgnore, so it is never written to or read from the XML
            // and holds data in memory only. It starts empty so adding needs no null check.
            RawDataCorrected = new List<byte[]>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Version and the list are set up first.
        /// XmlSerializer only uses the parameterless one.
        /// </summary>
        public RawImageDTO(long eraserVersion) : this()
        {
            EraserVersion = eraserVersion;
        }

        /// <summary>
        /// This properties will be edited with the setter and the constructor
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }

        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion{ get; set; }

        /// <summary>
        /// A property to mark that the deletion of this snapshot via removal of the snapshot was started 
        /// </summary> 
        public bool DeletionStarted { get; set; }

        /// The eraser version of the device at the moment when it was imported first time 
        public long EraserVersion { get; set; }


        #region More data blocks in one xml
        /// <summary>
        /// Use this list of byte[] to transport the corrected raw data to the OPSL(Output from Eraser)
        /// </summary>
        [XmlIgnore]
        public List<byte[]> RawDataCorrected { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Method to add corrected raw data or not calibrated raw data
        /// </summary>
        /// <param name="correctedRawData"></param>
        public void AddCorrectedRawData(byte[] correctedRawData)
        {
            // Relies on the list created by the constructor; if the property was set to null, Add
            // throws NullReferenceException. Null and duplicate entries are kept as given.
            RawDataCorrected.Add(correctedRawData);
        }
        #endregion

        #region Dummy
        /// <summary>
        /// Persistent namespace can be changed by each new data dummy
        /// </summary>
        public static readonly string METADATA_KEY = "Evvovik.Acquisition.SidexisServer.DTOs.RawImageDTO";
        #endregion
    }
}
