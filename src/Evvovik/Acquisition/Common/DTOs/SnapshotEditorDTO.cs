using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.DTOs
{
    /// <summary>
    /// Editor state stored with a snapshot image, first version. The migration reads it back as
    /// DTOsCurrent.SnapshotEditorDTO through XML.
    /// </summary>
    [Serializable]
    public class SnapshotEditorDTO
    {
        public SnapshotEditorDTO()
        {
            Version = 1.0;
        }

        #region Dummy
        //
        // The name space of this DTO
        //
        public static string NAMESPACE = "FFPan.SnapshotEditorDTO";
        //
        // For storage in DB persistent meta key value
        //
        public static string METADATA_KEY = "Evvovik.Acquisition.Common.DTOs.SnapshotEditorDTO";
        #endregion

        [XmlElement(ElementName = "Version")]
        public double Version { get; set; }
    }
}
