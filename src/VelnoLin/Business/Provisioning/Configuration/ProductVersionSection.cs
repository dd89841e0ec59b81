using System.Collections.Generic;
using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Configuration file structure for the productVersion element
    /// </summary>
    public class ProductVersionSection : ConfigurationSection
    {
        /// <summary>
        /// Static access to the singleton instance of the Setting file.
        /// </summary>
        public static readonly ProductVersionSection Settings = (ProductVersionSection)ConfigurationManager.GetSection("productVersion");

        [ConfigurationProperty("versionMaps")]
        private ProductVersionMapCollection VersionMapsInternal
        {
            get
            {
                // When the element is absent an empty collection is returned instead of null, so
                // callers can read Count without a check.
                if (base["versionMaps"] == null)
                {
                    return new ProductVersionMapCollection();
                }
                return (ProductVersionMapCollection)base["versionMaps"];
            }
        }

        /// <summary>
        /// Gets the Version Maps defined in the configuration file.
        /// </summary>
        public List<ProductVersionMapElement> VersionMaps
        {
            get
            {
                // A new list is built on every read, so changes to it never reach the
                // configuration and repeated reads cost a full copy.
                var versions = new List<ProductVersionMapElement>();
                // The internal property is read again on each pass; with no element present every
                // call yields a fresh empty collection and the loop ends at once.
                for (int i = 0; i < this.VersionMapsInternal.Count; i++)
                {
                    versions.Add(VersionMapsInternal[i]);
                }
                return versions;
            }
        }
    }
}
