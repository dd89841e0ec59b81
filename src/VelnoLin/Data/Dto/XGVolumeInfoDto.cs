using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Serialized info about volume directory with XG files. 
    /// </summary>
    [DataContract]
    public class XGVolumeInfoDto
    {
        /// <summary>
        /// Paths to the XG files volume. 
        /// </summary>
        [DataMember]
        public virtual string[] ChunkPaths { get; set; }

        /// <summary>
        /// Carried as plain XML text; this contract neither parses nor validates it.
        /// </summary>
        [DataMember]
        public string FbpParamsXml { get; set; }
    }
}
