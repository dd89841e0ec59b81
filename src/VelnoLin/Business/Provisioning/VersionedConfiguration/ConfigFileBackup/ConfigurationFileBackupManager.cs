/*
 * Copies configuration files into a single backup directory and can then write a text summary of
 * the copied files into that same directory. BackupConfigFilesAsync first makes sure the directory
 * exists, then copies each file on the thread pool. A failed copy becomes a result marked
 * unsuccessful instead of an exception. SafelyWriteBackupInfosAsync does not create the directory,
 * so it relies on a prior backup run having done so.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup
{
    public class ConfigurationFileBackupManager : IConfigurationFileBackupManager
    {
        /// <summary>
        /// Root folder for every path this class builds: each backup file and the summary file sit
        /// directly inside it.
        /// </summary>
        private readonly string _backupDirectory;
        private readonly ILogger _logger;

        public ConfigurationFileBackupManager(ILogger logger, string backupDirectory)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _backupDirectory = backupDirectory ?? throw new ArgumentNullException(nameof(backupDirectory));
        }

        /// <summary>
        /// Files are copied one at a time, each awaited before the next starts, so the result list
        /// holds one entry per input in input order. A failure to create the directory aborts the
        /// whole call with an exception.
        /// </summary>
        public async Task<IEnumerable<ConfigFileBackupResult>> BackupConfigFilesAsync(ICollection<ConfigFileBackupInfo> backupFileInfos, CancellationToken cancellationToken)
        {
            await InitializeBackupDirectoryAsync(cancellationToken).ConfigureAwait(false);

            var backupResults = new List<ConfigFileBackupResult>();
            foreach (var backupFileInfo in backupFileInfos)
            {
                var result = await TryBackupConfigFileAsync(backupFileInfo, cancellationToken).ConfigureAwait(false);
                backupResults.Add(result);
            }

            return backupResults;
        }

        /// <summary>
        /// Only the destination name is checked, not the content or the source file.
        /// </summary>
        public bool DoesBackupFileAlreadyExist(ConfigFileBackupInfo backupFileInfo)
        {
            return File.Exists(GetBackupPathAndFileName(backupFileInfo.BackupFileName));
        }

        /// <summary>
        /// With a directory of "C:\Backups" and a name of "app.config", this yields
        /// "C:\Backups\app.config". Under Path.Combine, a rooted name would replace the directory
        /// entirely.
        /// </summary>
        public string GetBackupPathAndFileName(string backupFileName)
        {
            return Path.Combine(_backupDirectory, backupFileName);
        }

        private Task InitializeBackupDirectoryAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(_backupDirectory)) return;

                    Directory.CreateDirectory(_backupDirectory);
                }
                catch (Exception e)
                {
                    _logger.Error($"Cannot create backup folder '{_backupDirectory}'. The reason was: '{e.Message}'.");
                    // Rethrown so that no copies are attempted into a folder that could not be
                    // created.
                    throw;
                }
            }, cancellationToken);
        }

        private Task<ConfigFileBackupResult> TryBackupConfigFileAsync(ConfigFileBackupInfo backupInfo, CancellationToken cancellationToken)
        {
            // The token can only stop the task from starting; once the copy runs, it finishes. A
            // task cancelled before it starts makes the caller's await throw.
            return Task.Run(() => TryBackupConfigFile(backupInfo), cancellationToken);
        }

        private ConfigFileBackupResult TryBackupConfigFile(ConfigFileBackupInfo backupInfo)
        {
            ConfigFileBackupResult result;
            try
            {
                var backupFileNameAndPath = GetBackupPathAndFileName(backupInfo.BackupFileName);
                _logger.Info("Creating backup for config file '" + backupInfo.ConfigFileName + "' from '" +
                             backupInfo.ConfigFilePath + "' to '" + backupFileNameAndPath + "'.");

                // Without the overwrite flag, an existing backup file makes this throw, so that
                // file is kept and the result is reported as failed.
                File.Copy(backupInfo.ConfigFileNameAndPath, backupFileNameAndPath);

                result = new ConfigFileBackupResult(true, backupInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Error while creating backup for config file '" + backupInfo.ConfigFileNameAndPath +
                              "'. Reason:'" + ex.Message + "'.");
                result = new ConfigFileBackupResult(false, backupInfo);
            }
            return result;
        }

        public async Task SafelyWriteBackupInfosAsync(ICollection<ConfigFileBackupInfo> successfullyBackedUpFiles, CancellationToken cancellationToken)
        {
            var infoPathAndFileName = GetBackupPathAndFileName("BackupInfo.txt");
            var textToWrite = successfullyBackedUpFiles.Select(configFileBackupInfo =>
                    "Backup file " + configFileBackupInfo.BackupFileName + " was copied from location:'" +
                    configFileBackupInfo.ConfigFileNameAndPath + "'.")
                .ToArray();

            // Checked before the write so an already cancelled call throws without logging
            // anything.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await FileAsyncExtensions.WriteAllTextAsync(infoPathAndFileName, textToWrite, Encoding.UTF8, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logger.Info("The backup info write was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Other write errors are logged only, so the caller cannot tell that the summary
                // file is missing.
                _logger.Error("Error saving backup info to file '" + infoPathAndFileName + "'. Reason:'" + ex.Message + "'.");
            }
        }
    }
}
