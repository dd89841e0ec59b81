/*
 * Exception for config-file backup failures; each constructor passes its optional message and
 * inner exception straight to the base Exception.
 */
using System;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup {
    public class ConfigFileBackupException : Exception {
        public ConfigFileBackupException() {
        }

        public ConfigFileBackupException(string message)
            : base(message) {
        }

        public ConfigFileBackupException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}
