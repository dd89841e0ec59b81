/*
 * Holds the S4 version that the factory parsed from a config file's text, exposed through
 * CurrentS4Version.
 */
using System;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.Metadata
{
    public class ConfigFileMetadata
    {
        private readonly Version _currentS4Version;

        public ConfigFileMetadata(Version currentS4Version)
        {
            _currentS4Version = currentS4Version;
        }

        public Version CurrentS4Version => _currentS4Version;
    }
}
