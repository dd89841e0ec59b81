using System.Runtime.Serialization;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Defines how metadata is supposed to be loaded
    /// </summary>
    [DataContract]
    public enum MetadataSystem
    {
        /// <summary>
        /// EnumMember is needed so these values can cross the WCF contract in
        /// FindSubPathsForTargets.
        /// </summary>
        [EnumMember]
        TypedMetadata,
        [EnumMember]
        KeyValueStore,
        [EnumMember]
        Sql
    }
}
