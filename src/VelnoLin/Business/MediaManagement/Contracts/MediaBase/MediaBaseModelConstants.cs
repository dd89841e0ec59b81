namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Contains constants used in this scope.
    /// </summary>
    public static class MediaBaseModelConstants
    {
        /// <summary>
        /// Specifies the namespace name for a generic metadata.
        /// </summary>
        public const string GenericMetadataNamespaceName = "FENTERIX.Internal.MediaBaseModel";
    }
}
