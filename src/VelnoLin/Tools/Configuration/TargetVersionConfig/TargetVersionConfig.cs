/*
 * An immutable value object: the constructor assigns each of its six strings to a matching
 * get-only property, and nothing can change them afterward.
 */
namespace VelnoLin.Tools.Configuration.TargetVersionConfig
{
    /// <summary>
    /// Holds the six values read from the targetVersion element's attributes.
    /// </summary>
    public class TargetVersionConfig
    {
        /// <summary>
        /// Stores each argument exactly as given, with no checks, so null or empty strings pass
        /// through unchanged and readers of these properties must handle them.
        /// </summary>
        public TargetVersionConfig(string packageId, string package, string versionId, string version, string tenant, string dbVersion)
        {
            PackageId = packageId;
            Package = package;
            VersionId = versionId;
            Version = version;
            Tenant = tenant;
            DbVersion = dbVersion;
        }

        public string PackageId { get; }
        public string Package { get; }
        public string VersionId { get; }
        public string Version { get; }
        public string Tenant { get; }
        public string DbVersion { get; }
    }
}
