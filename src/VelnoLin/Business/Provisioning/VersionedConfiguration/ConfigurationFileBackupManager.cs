/*
 * Copies configuration files into one backup directory and reports success or failure per file. It
 * also appends a plain-text record of which files were copied from where. Only a failure to create
 * the directory is rethrown; per-file copy errors and record-writing errors are logged and
 * absorbed. Callers can test beforehand whether a backup name is already taken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration
{
    public class ConfigurationFileBackupManager
    {
        private readonly string _backupDirectory;
        private readonly ILogger _logger;

        public ConfigurationFileBackupManager(ILoggerService loggerService, string backupDirectory)
        {
            _logger = loggerService.GetLogger(GetType());
            _backupDirectory = backupDirectory;
        }

        /// <summary>
        /// The directory is created before any copy. If creation fails, the exception escapes and
        /// nothing is copied.
        /// </summary>
        public IEnumerable<ConfigFileBackupResult> BackupConfigFiles(IEnumerable<ConfigFileBackupInfo> backupFileInfos)
        {
            InitializeBackupDirectory();
            
            // ToList forces every copy to run now, not lazily when the caller enumerates. Each
            // input yields exactly one result, in input order.
            var backupResults =
                backupFileInfos.Select(TryBackupConfigFile).
                    ToList();

            return backupResults;
        }

        /// <summary>
        /// Lets callers detect a name clash beforehand. The copy in TryBackupConfigFile does not
        /// overwrite, so an existing file makes it fail.
        /// </summary>
        public bool DoesBackupFileAlreadyExist(ConfigFileBackupInfo backupFileInfo)
        {
            return File.Exists(GetBackupPathAndFileName(backupFileInfo.BackupFileName));
        }

        public string GetBackupPathAndFileName(string backupFileName)
        {
            return Path.Combine(_backupDirectory, backupFileName);
        }

        private void InitializeBackupDirectory()
        {
            try
            {
                if (!Directory.Exists(_backupDirectory))
                {
                    Directory.CreateDirectory(_backupDirectory);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Cannot create backup folder '{0}'. The reason was: '{1}'.", _backupDirectory, exception.Message));
                throw;
            }
        }

        /// <summary>
        /// Never throws. A failed copy, for example because the target already exists or the source
        /// is missing, is logged and returned as an unsuccessful result for that file.
        /// </summary>
        private ConfigFileBackupResult TryBackupConfigFile(ConfigFileBackupInfo backupInfo)
        {
            try
            {
                var backupPathAndFileName = GetBackupPathAndFileName(backupInfo.BackupFileName);
                _logger.Info(string.Format("Creating backup for config file '{0}' from '{1}' to '{2}'.",
                    backupInfo.ConfigFileName, backupInfo.ConfigFilePath, backupPathAndFileName));

                // Uses the copy overload without overwrite, so an existing backup file with the
                // same name makes this throw.
                File.Copy(backupInfo.ConfigFileNameAndPath, backupPathAndFileName);
                return new ConfigFileBackupResult(true, backupInfo);
            }
            catch (Exception exception)
            {
                _logger.Error(String.Format("Error while creating backup for config file '{0}'. Reason:'{1}'.",
                    backupInfo.ConfigFileNameAndPath, exception.Message));
                return new ConfigFileBackupResult(false, backupInfo);
            }
        }

        /// <summary>
        /// Adds one line per backed-up file to a fixed record file in the backup directory. An
        /// empty list writes nothing. A write error is logged and not rethrown, so backups already
        /// made are unaffected.
        /// </summary>
        public void SafelyWriteBackupInfoIfAvailable(IList<ConfigFileBackupInfo> successfullyBackedUpFiles)
        {
            if (!successfullyBackedUpFiles.Any())
            {
                _logger.Info("No backup info to safe.");
                return;
            }

            var backupInfoPathAndFileName = GetBackupPathAndFileName("BackupInfo.txt");
            var textLines =
                successfullyBackedUpFiles.Select(
                    configFileBackupInfo =>
                        string.Format("Backup file {0} was copied from location:'{1}'.",
                            configFileBackupInfo.BackupFileName, configFileBackupInfo.ConfigFileNameAndPath));

            try
            {
                // Appending keeps lines from earlier runs and creates the file if it does not
                // exist.
                File.AppendAllLines(backupInfoPathAndFileName, textLines, Encoding.UTF8);
            }
            catch (Exception exception)
            {
                _logger.Error(string.Format("Error saving backup info to file '{0}'. Reason:'{1}'.", backupInfoPathAndFileName, exception.Message));
            }
        }
    }
}
