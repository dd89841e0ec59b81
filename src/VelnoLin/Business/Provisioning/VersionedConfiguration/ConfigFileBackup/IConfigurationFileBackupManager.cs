using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup
{
    /// <summary>
    /// General backup manager contract.
    /// </summary>
    public interface IConfigurationFileBackupManager
    {
        /// <summary>
        /// Back up config files by using infos about config files.
        /// </summary>
        Task<IEnumerable<ConfigFileBackupResult>> BackupConfigFilesAsync(ICollection<ConfigFileBackupInfo> backupFileInfos, CancellationToken cancellationToken);

        /// <summary>
        /// Checks if backup file already exists.
        /// </summary>
        bool DoesBackupFileAlreadyExist(ConfigFileBackupInfo backupFileInfo);

        /// <summary>
        /// Returns the location where config file are stored.
        /// </summary>
        string GetBackupPathAndFileName(string backupFileName);

        /// <summary>
        /// Stores backup information to json file.
        /// </summary>
        Task SafelyWriteBackupInfosAsync(ICollection<ConfigFileBackupInfo> successfullyBackedUpFiles, CancellationToken cancellationToken);
    }
}
