/*
 * Bundles a config file's descriptor, its parsed metadata and its raw text into one read-only
 * object that the factory builds and the repository reads from and writes back to disk. Content is
 * null when the repository loaded a descriptor whose file did not exist, so readers must allow for
 * that.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.Metadata;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies
{
    public class ConfigFileProxy
    {
        private readonly ConfigFileDescriptor _configFileDescriptor;
        private readonly ConfigFileMetadata _configFileMetadata;
        private readonly string _content;

        public ConfigFileProxy(
            ConfigFileDescriptor configFileDescriptor,
            ConfigFileMetadata configFileMetadata,
            string content)
        {
            _configFileDescriptor = configFileDescriptor;
            _configFileMetadata = configFileMetadata;
            _content = content;
        }


        public ConfigFileDescriptor ConfigFileDescriptor => _configFileDescriptor;

        public ConfigFileMetadata ConfigFileMetadata => _configFileMetadata;

        public string Content => _content;
    }
}
