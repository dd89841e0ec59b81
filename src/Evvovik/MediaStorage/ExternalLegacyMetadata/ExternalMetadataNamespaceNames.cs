namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Contains metadata namespace names
    /// </summary>
    public static class ExternalMetadataNamespaceNames
    {
        /// <summary>
        /// LegacyMetadata namespace for legacy metadata
        /// </summary>
        public const string LegacyMetadataNamespace = "ExternalLegacyMetadata";

    }
}
