/*
 * Repository over configuration files addressed by descriptors: check existence, create from
 * content, prepare the output folder, load a proxy, and write or delete proxies singly or in
 * batch.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies
{
    /// <summary>
    /// Complete repository API.
    /// </summary>
    public interface IConfigFileProxyRepository
    {
        bool ConfigFileExists(ConfigFileDescriptor configFileDescriptor);

        void CreateConfigFile(ConfigFileDescriptor configFileDescriptor, string configFileContent);

        /// <summary>
        /// Deletion takes a loaded proxy, not a descriptor.
        /// </summary>
        void DeleteConfigFile(ConfigFileProxy configFileProxy);

        void PrepareOutputDirectory(ConfigFileDescriptor configFileDescriptor);

        ConfigFileProxy LoadConfigFileRepresentation(ConfigFileDescriptor configFileDescriptor);

        void WriteConfigFileRepresentation(ConfigFileProxy configFileProxy);

        /// <summary>
        /// Batch counterpart of WriteConfigFileRepresentation.
        /// </summary>
        void WriteConfigFileRepresentations(IEnumerable<ConfigFileProxy> configFileProxies);
    }
}
