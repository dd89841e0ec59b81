/*
 * Pairs a success flag with the backup description it refers to, so callers get both from one
 * read-only object.
 */
namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup {
    public class ConfigFileBackupResult {
        private readonly bool _backupWasSuccessful;
        private readonly ConfigFileBackupInfo _configFileBackupInfo;

        /// <summary>
        /// Neither argument is checked, so the info may be null, and a failed result can still
        /// carry it.
        /// </summary>
        public ConfigFileBackupResult(bool backupWasSuccessful, ConfigFileBackupInfo configFileBackupInfo) {
            _backupWasSuccessful = backupWasSuccessful;
            _configFileBackupInfo = configFileBackupInfo;
        }

        public bool BackupWasSuccessful {
            get { return _backupWasSuccessful; }
        }

        public ConfigFileBackupInfo ConfigFileBackupInfo {
            get { return _configFileBackupInfo; }
        }
    }
}
