namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts {
    /// <summary>
    /// Identifier for used files within the temp container and keys of the exchange dictionary
    /// </summary>
    internal static class FileContentKeys  {

        /// <summary>
        /// These prefixes are put in front of an id to form container file names and dictionary
        /// keys; changing one breaks reading data written with the old value.
        /// </summary>
        public const string DESCRIPTOR_ICON_PREFIX = "DESCRIPTOR_ICON_";

        public const string PATIENT_IMAGE_PREFIX = "PATIENT_IMAGE_";
        
        public const string CHUNK_PREFIX = "CHUNK_";

        public const string EXTENSION_MEDIA_PREFIX = "EXTENSION_MEDIA_";
        public const string EXTENSION_PREVIEW_PREFIX = "EXTENSION_PREVIEW_";
    }
}
