using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Common.Defines.Media;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Acquisition.Common.DTOs
{
    /// <summary>
    /// Can be serliazed to/from the database without dependencies to system. This class forms the base before all specialized snapshot DTO (2D/3D)
    /// </summary> 
    [Serializable]
    public class SnapshotBasicDTO
    {
        /// <summary>
        /// XmlSerializer creates the object through this public parameterless constructor before
        /// reading the XML, so every default set here stays in place for any element a record
        /// lacks.
        /// </summary>
        public SnapshotBasicDTO()
        {
            // Both collections start empty, so a record with no part images or metadata still
            // reads back with non-null collections.
            PartImageContainerList = new List<PartImageContainer>();
            PersistentMetaData = new SerializableDictionary<string, byte[]>();
        }

        /// <summary>
        /// Returns the unique ID of this snapshot as the string representation     
        /// </summary> 
        public override string ToString()
        {
            // Uses the default Guid format: 32 hex digits in groups of 8-4-4-4-12, separated by
            // hyphens.
            return SnapshotID.ToString();
        }

        #region Dummy
        //
        // The name space of this DTO(could still be changed for further DTO and meta data persistent versions)
        //
        public static string NAMESPACE = "FFPan.SnapshotBasicDTO";
        //
        // For storage in DB persistent meta key value
        //
        public static string METADATA_KEY = "Evvovik.Acquisition.Common.DTOs.SnapshotBasicDTO";
        #endregion

        //
        // Will be set as property Snapshot.SnapshotID
        //
        [XmlElement(ElementName = "SnapshotID")]
        public System.Guid SnapshotID { get; set; }

        /// <summary>
        /// The boolean flags read back as false when their element is absent from the XML.
        /// </summary>
        [XmlElement(ElementName = "IsAutoFocus")]
        public bool IsAutoFocus { get; set; }

        // Is true if the mesh will appear in real size otherwise the size is relative to the obstruction volumne depth
        [XmlElement(ElementName = "IsConstantMeshScale")]
        public bool IsConstantMeshScale { get; set; }

        // Is set, if this snapshot was the first snapshot, which was taken TRUE or not FALSE
        [XmlElement(ElementName = "IsReferenceLayer")]
        public bool IsReferenceLayer { get; set; }

        /// <summary>
        /// List of the full images
        /// </summary>
        [XmlElement(ElementName = "PartImageContainerList")]
        public List<PartImageContainer> PartImageContainerList { get; set; }

        /// <summary>
        /// Reference to the Jaw.JawTypeId
        /// </summary>
        [XmlElement(ElementName = "JawTypeId")]
        public JawType JawTypeId { get; set; }

        /// <summary>
        /// Reference to the Jaw.JawRegion
        /// </summary>
        [XmlElement(ElementName = "JawRegion")]
        public JawRegionType JawRegion { get; set; }

        /// <summary>
        /// Copyof Mesh3D.MeshRecord
        /// </summary>
        [XmlElement(ElementName = "Mesh3D")]
        public byte[][] Mesh3D { get; set; }

        /// <summary>
        /// Version of RCU
        /// </summary>
        [XmlElement(ElementName = "RCUVersion")]
        public string RCUVersion { get; set; }

        /// <summary>
        /// OPSLCommon can save arbitrary data with each snapshot.
        /// </summary>
        [XmlElement(ElementName = "PersistentMetaData")]
        public SerializableDictionary<string, byte[]> PersistentMetaData { get; set; } //!< If you need to transport/store data from SidexisOPSL to OPSLManager, e. g. ReconstructionDTO, add it to this dictionary

        /// <summary>
        /// Describes the JawRegion which is detected from the 3D framework inside the snapshot.
        /// Not the jaw region order!!!
        /// </summary>
        public enum JawRegionType : int
        {
            /// <summary>
            /// XmlSerializer writes these members by name, so renaming one stops stored records
            /// from reading back. The numbers matter wherever the value is cast to or from int.
            /// Zero is the default, so a record without JawRegion reads as JAWREGION_UNKNOWN.
            /// </summary>
            JAWREGION_UNKNOWN = 0,
            JAWREGION_ALL = 1,
            JAWREGION_BOTTOM = 2,
            JAWREGION_TOP = 3,
            JAWREGION_LEFT = 4,
            JAWREGION_RIGHT = 5,
            JAWREGION_UR = 6,
            JAWREGION_UL = 7,
            JAWREGION_LR = 8,
            JAWREGION_LL = 9,
        };
    }
}
