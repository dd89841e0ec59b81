namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// A struct representing the result of probing a given backing package.
    /// </summary>
    public struct PackageProbingResult
    {
        /// <summary>
        /// Name of this package.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// The first manifest file name encountered in the given directory.
        /// </summary>
        public string ManifestFilename { get; set; }

        /// <summary>
        /// The package release message packed in a <seealso cref="ManifestInfo"/> class.
        /// </summary>
        public ManifestInfo Manifest { get; set; }
    }
}
