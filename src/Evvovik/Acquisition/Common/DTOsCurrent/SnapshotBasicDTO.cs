using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Common.Defines.Media;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Acquisition.Common.DTOsCurrent
{
    /// <summary>
    /// Current version of the snapshot base DTO: the old Mesh3D records are kept as
    /// FFPanRecoDataList.
    /// </summary>
    [Serializable]
    public class SnapshotBasicDTO
    {
        public SnapshotBasicDTO()
        {
            Version = 2.0;
            PartImageContainerList = new List<PartImageContainer>();
            PersistentMetaData = new SerializableDictionary<string, byte[]>();
        }

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }

        [XmlElement(ElementName = "MigratedFromVersion")]
        public double? MigratedFromVersion { get; set; }

        [XmlElement(ElementName = "SnapshotID")]
        public System.Guid SnapshotID { get; set; }

        [XmlElement(ElementName = "IsAutoFocus")]
        public bool IsAutoFocus { get; set; }

        [XmlElement(ElementName = "IsConstantMeshScale")]
        public bool IsConstantMeshScale { get; set; }

        [XmlElement(ElementName = "IsReferenceLayer")]
        public bool IsReferenceLayer { get; set; }

        [XmlElement(ElementName = "PartImageContainerList")]
        public List<PartImageContainer> PartImageContainerList { get; set; }

        [XmlElement(ElementName = "JawTypeId")]
        public JawType JawTypeId { get; set; }

        [XmlElement(ElementName = "JawRegion")]
        public JawRegionType JawRegion { get; set; }

        [XmlElement(ElementName = "FFPanRecoDataList")]
        public byte[][] FFPanRecoDataList { get; set; }

        [XmlElement(ElementName = "RCUVersion")]
        public string RCUVersion { get; set; }

        [XmlElement(ElementName = "PersistentMetaData")]
        public SerializableDictionary<string, byte[]> PersistentMetaData { get; set; }

        /// <summary>
        /// Jaw region detected inside the snapshot; numbered like the first version, because the
        /// migration casts between the two by value.
        /// </summary>
        public enum JawRegionType : int
        {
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
