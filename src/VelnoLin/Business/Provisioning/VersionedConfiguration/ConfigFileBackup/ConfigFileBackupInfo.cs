/*
 * Holds one config file's location, whether it is on the local host, and the name of its backup,
 * all fixed at construction and read-only afterwards.
 */
using System.IO;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup {
    public class ConfigFileBackupInfo {
        private readonly string _configFilePath;
        private readonly string _configFileName;
        private readonly bool _configFileIsOnLocalHost;
        private readonly string _backupFileName;

        /// <summary>
        /// No argument is checked here, so a null path or name only surfaces when
        /// ConfigFileNameAndPath calls Path.Combine, which throws on null.
        /// </summary>
        public ConfigFileBackupInfo(string configFilePath, string configFileName, bool configFileIsOnLocalHost, string backupFileName) {
            _configFilePath = configFilePath;
            _configFileName = configFileName;
            _configFileIsOnLocalHost = configFileIsOnLocalHost;
            _backupFileName = backupFileName;
        }

        public string ConfigFilePath {
            get { return _configFilePath; }
        }

        public string ConfigFileName {
            get { return _configFileName; }
        }

        public bool ConfigFileIsOnLocalHost {
            get { return _configFileIsOnLocalHost; }
        }

        public string BackupFileName {
            get { return _backupFileName; }
        }

        /// <summary>
        /// Path.Combine inserts the platform separator, so path "conf" and name "a.xml" give "conf"
        /// + separator + "a.xml"; a rooted ConfigFileName is returned on its own.
        /// </summary>
        public string ConfigFileNameAndPath {
            get { return Path.Combine(ConfigFilePath, ConfigFileName); }
        }
    }
}
