/*
 * Builds config file proxies by parsing the given text for an S4 version and wrapping that
 * version, the descriptor and the unchanged text together.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.Metadata;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies
{
    public class ConfigFileProxyFactory
    {
        private readonly ConfigFileMetadataParser _parser;

        public ConfigFileProxyFactory(ILogger logger)
        {
            // One parser is created per factory and reused for every proxy, sharing the logger
            // passed in.
            _parser = new ConfigFileMetadataParser(logger);
        }

        public ConfigFileProxy CreateConfigFileProxy(ConfigFileDescriptor configFileDescriptor, string configFileContent)
        {
            // Content may be null here when the repository found no file, so the parser receives
            // null in that case.
            var configFileMetadata = new ConfigFileMetadata(_parser.GetS4VersionOrDefault(configFileContent));

            return new ConfigFileProxy(configFileDescriptor, configFileMetadata, configFileContent);
        }
    }
}
