using System.IO;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Global information about the service discovery configuration
    /// </summary>
    public abstract class ServiceDiscoveryConfigGlobalInfo
    {
        /// <summary>
        /// Global config directory
        /// </summary>
        public static readonly string ServiceDiscoveryXmlDeploymentShareSubPath = Path.Combine("Setup", "Sidexis4");

        /// <summary>
        /// Global service discovery configuration file name.
        /// </summary>
        public const string ServiceDiscoveryXmlName = "servicediscovery.xml";
    }
}
