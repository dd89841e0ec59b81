namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    /// <summary>
    /// Know file formats that sidexis can work with
    /// </summary>
    public static class KnownSupportedFileFormats
    {
        /// <summary>
        /// Volume format
        /// </summary>
        public const string Volume = ".vol";
      
        /// <summary>
        /// Tiff format
        /// </summary>
        public const string Tiff = ".tif";
    }
}
