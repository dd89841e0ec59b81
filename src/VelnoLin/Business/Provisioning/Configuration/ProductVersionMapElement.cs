using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Configuration file structure for the version element
    /// </summary>
    public class ProductVersionMapElement : ConfigurationElement
    {
        /// <summary>
        /// The identifier of the package
        /// </summary>
        [ConfigurationProperty("packageId", IsRequired = true)]
        public string PackageId
        {
            get
            {
                try
                {
                    // Any failure reading the value is swallowed and returned as null, so callers
                    // cannot tell a read error from a missing value.
                    return (string)this["packageId"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The name of the package
        /// </summary>
        [ConfigurationProperty("package", IsRequired = true)]
        public string Package
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule as packageId.
                    return (string)this["package"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The Identifier of thr version
        /// </summary>
        [ConfigurationProperty("versionId", IsRequired = true)]
        public string VersionId
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule; a null here still takes part in the collection
                    // key and counts there as an empty string.
                    return (string)this["versionId"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The name of the version
        /// </summary>
        [ConfigurationProperty("version", IsRequired = true)]
        public string Version
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule as the other attributes.
                    return (string)this["version"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The identifier of the tenant
        /// </summary>
        [ConfigurationProperty("tenantId", IsRequired = true)]
        public string TenantId
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule; the tenant id is the third part of the collection
                    // key.
                    return (string)this["tenantId"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The name of the tenant
        /// </summary>
        [ConfigurationProperty("tenant", IsRequired = true)]
        public string Tenant
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule as the other attributes.
                    return (string)this["tenant"];
                }
                catch
                { return null; }
            }
        }

        /// <summary>
        /// The version of the database
        /// </summary>
        [ConfigurationProperty("dbversion", IsRequired = true)]
        public string DbVersion
        {
            get
            {
                try
                {
                    // Same swallow-to-null rule, so a failed read of the database version looks
                    // the same as an absent one.
                    return (string)this["dbversion"];
                }
                catch
                { return null; }
            }
        }
    }
}
