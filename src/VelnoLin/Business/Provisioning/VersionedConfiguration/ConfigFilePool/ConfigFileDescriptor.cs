/*
 * Describes one managed configuration file: its root folder, path under that root, file name, the
 * version it applies from, and whether it should be created when absent. Full paths are rebuilt on
 * each read, and the local-host check runs lazily and is cached.
 */
using System;
using System.IO;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool
{
    public class ConfigFileDescriptor
    {
        private readonly string _configFilePath;
        private readonly string _configFileRoot;
        private readonly Lazy<bool> _lazyFileIsOnLocalHost;

        public ConfigFileDescriptor(
            string configFileRoot,
            string configFilePath,
            string configFileName,
            Version sinceVersion,
            bool createIfMissing)
        {
            _configFileRoot = configFileRoot;
            _configFilePath = configFilePath;
            ConfigFileName = configFileName;
            SinceVersion = sinceVersion;
            CreateIfMissing = createIfMissing;
            // The check runs at most once, on the first read of FileIsOnLocalHost, and later reads
            // reuse the cached result.
            _lazyFileIsOnLocalHost = new Lazy<bool>(() => FolderHandler.IsPathOnLocalHost(_configFileRoot));
        }

        public string ConfigFileName { get; }

        public string AbsoluteConfigFilePath => Path.Combine(_configFileRoot, _configFilePath);

        /// <summary>
        /// Example: root "C:\cfg", path "app" and name "x.xml" give "C:\cfg\app\x.xml".
        /// Path.Combine drops the root if the relative path is itself rooted.
        /// </summary>
        public string ConfigFilePathAndName => Path.Combine(AbsoluteConfigFilePath, ConfigFileName);

        public Version SinceVersion { get; }

        public bool CreateIfMissing { get; }

        public bool FileIsOnLocalHost => _lazyFileIsOnLocalHost.Value;
    }
}
