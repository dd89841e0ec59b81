/*
 * Performs the disk side of versioned configuration: it prepares the output folder, checks for,
 * reads, writes and deletes config files named by descriptors, and turns read text into proxies
 * through the factory. Every operation logs a failure with the file path and then rethrows the
 * original exception, so callers still see it. Loading a missing file is not a failure; it yields
 * a proxy with null content.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies
{
    public class ConfigFileProxyRepository : IConfigFileProxyRepository
    {
        private readonly ConfigFileProxyFactory _factory;
        private readonly ILogger _logger;

        public ConfigFileProxyRepository(ILogger logger)
        {
            _factory = new ConfigFileProxyFactory(logger);
            // A null logger ends construction with ArgumentNullException.
            _logger = logger ?? throw new ArgumentNullException("logger");
        }
        
        public void PrepareOutputDirectory(ConfigFileDescriptor configFileDescriptor)
        {
            try
            {
                // The folder is prepared from the absolute config path, while the file methods
                // below use ConfigFilePathAndName.
                FolderHandler.PrepareDesignatedFolder(configFileDescriptor.AbsoluteConfigFilePath, out var message);

                if (!string.IsNullOrEmpty(message))
                {
                    // A non-empty message is a failure reported without an exception; throwing
                    // here sends it through the catch below, so both failure kinds are logged the
                    // same way before rethrowing.
                    throw new ProvisioningException(message);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Cannot prepare output directory '" + configFileDescriptor.AbsoluteConfigFilePath + "'. Reason: '" + e.Message + "'.");
                throw;
            }
        }

        public void CreateConfigFile(ConfigFileDescriptor configFileDescriptor, string configFileContent)
        {
            try
            {
                // WriteAllText replaces any existing file, and Encoding.UTF8 writes a byte order
                // mark at the start.
                File.WriteAllText(configFileDescriptor.ConfigFilePathAndName, configFileContent, Encoding.UTF8);
            }
            catch (Exception e)
            {
                _logger.Error("Cannot create config file '" + configFileDescriptor.ConfigFilePathAndName + "'. Reason: '" + e.Message + "'.");
                throw;
            }
        }

        public void DeleteConfigFile(ConfigFileProxy configFileProxy)
        {
            try
            {
                // File.Delete does not throw when the file itself is missing.
                File.Delete(configFileProxy.ConfigFileDescriptor.ConfigFilePathAndName);
            }
            catch (Exception e)
            {
                _logger.Error("Cannot load config file '" + configFileProxy.ConfigFileDescriptor.ConfigFilePathAndName + "'. Reason: '" + e.Message + "'.");
                throw;
            }
        }

        public bool ConfigFileExists(ConfigFileDescriptor configFileDescriptor)
        {
            try
            {
                return File.Exists(configFileDescriptor.ConfigFilePathAndName);
            }
            catch (Exception e)
            {
                _logger.Error("Cannot check for config file existence '" + configFileDescriptor.ConfigFilePathAndName + "'. Reason: '" + e.Message + "'.");
                throw;
            }
        }

        public ConfigFileProxy LoadConfigFileRepresentation(ConfigFileDescriptor configFileDescriptor)
        {
            string content = null;
            // A missing file gives a proxy whose Content is null instead of an exception.
            if (!ConfigFileExists(configFileDescriptor))
                return _factory.CreateConfigFileProxy(configFileDescriptor, content);

            try
            {
                // The file can vanish between the existence check and this read; the read then
                // throws, and it is logged and rethrown.
                content = File.ReadAllText(configFileDescriptor.ConfigFilePathAndName);
            }
            catch (Exception e)
            {
                _logger.Error("Cannot load config file '" + configFileDescriptor.ConfigFilePathAndName + "'. Reason: '" + e.Message + "'.");
                throw;
            }

            return _factory.CreateConfigFileProxy(configFileDescriptor, content);
        }
        /// <summary>
        /// Writes in the given order; the first failure stops the loop, leaving earlier files
        /// written and later ones untouched.
        /// </summary>
        public void WriteConfigFileRepresentations(IEnumerable<ConfigFileProxy> configFileProxies)
        {
            foreach (var configFileProxy in configFileProxies)
            {
                DoWriteConfigFileRepresentation(configFileProxy);
            }
        }
        public void WriteConfigFileRepresentation(ConfigFileProxy configFileProxy)
        {
            DoWriteConfigFileRepresentation(configFileProxy);
        }

        private void DoWriteConfigFileRepresentation(ConfigFileProxy configFileProxy)
        {
            try
            {
                File.WriteAllText(configFileProxy.ConfigFileDescriptor.ConfigFilePathAndName, configFileProxy.Content, Encoding.UTF8);
            }
            catch (Exception e)
            {
                // Unlike the other methods, this log includes the full exception text rather than
                // only its message.
                _logger.Error(string.Format("Cannot write config file representation to {0}. Reason: {1}", configFileProxy.ConfigFileDescriptor.ConfigFilePathAndName, e));
                throw;
            }
        }
    }
}
