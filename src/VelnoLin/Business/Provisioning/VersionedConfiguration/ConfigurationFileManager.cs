/*
 * Brings a set of managed config files up to date in one pass. It checks which descriptors already
 * have a file and backs up the existing files that have no backup yet. It then runs the migration
 * engine over the existing files and writes back those that migrated. Files whose migration failed
 * are deleted when a backup from this run matches them, and they join the missing files as
 * candidates for recreation from the default template. Each step awaits the previous one, so a
 * failed backup stops the run before any file is migrated or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration
{
    /// <summary>
    /// Coordinates the backup manager, proxy repository, migration engine and default file
    /// provider. It keeps no state besides the injected collaborators and the descriptor list, all
    /// held in readonly fields.
    /// </summary>
    public class ConfigurationFileManager
    {
        private readonly IConfigurationFileBackupManager _configFileBackupManager;
        private readonly IConfigFileProxyRepository _configFileProxyRepository;
        private readonly DefaultConfigFileProvider _defaultConfigFileProvider;
        private readonly ILogger _logger;
        private readonly ConfigFileMigrationEngine _migrationEngine;
        /// <summary>
        /// Snapshot of the descriptors given to the constructor. The position of each descriptor in
        /// this list feeds the backup name suffix built in CheckConfigFile.
        /// </summary>
        private readonly IList<ConfigFileDescriptor> _versionedConfigFiles;

        public ConfigurationFileManager(ILogger logger, IEnumerable<ConfigFileDescriptor> managedConfigFiles,
                                        DefaultConfigFileProvider defaultConfigFileProvider,
                                        IConfigurationFileBackupManager configFileBackupManager, IConfigFileProxyRepository configFileProxyRepository,
                                        ConfigFileMigrationEngine migrationEngine)
        {
            // managedConfigFiles is checked before logger, so when both are null the exception
            // names managedConfigFiles.
            if (managedConfigFiles == null)
                throw new ArgumentNullException("managedConfigFiles");
            _logger = logger ?? throw new ArgumentNullException("logger");
            // ToList copies the sequence once, so a lazily built source or later changes to it do
            // not alter the managed set.
            _versionedConfigFiles = managedConfigFiles.ToList();
            _defaultConfigFileProvider = defaultConfigFileProvider ?? throw new ArgumentNullException("defaultConfigFileProvider");
            _configFileBackupManager = configFileBackupManager ?? throw new ArgumentNullException("configFileBackupManager");
            _configFileProxyRepository = configFileProxyRepository ?? throw new ArgumentNullException("configFileProxyRepository");
            _migrationEngine = migrationEngine ?? throw new ArgumentNullException("migrationEngine");
        }

        /// <summary>
        /// The order matters: backups are taken before migrations overwrite files, and faulted
        /// files are deleted before defaults are written in their place. A cancel surfaces as an
        /// OperationCanceledException from one of the per-file checks or from a Task.Run call.
        /// </summary>
        public async Task CreateOrUpdateConfigFilesAsync(CancellationToken cancellationToken)
        {
            _logger.Info("Creating backups of original config files.");

            (bool, ConfigFileDescriptor, ConfigFileBackupInfo)[] evaluatedConfigs = _versionedConfigFiles
                                                                                     .Select((managedConfigFile, index) => CheckConfigFile(managedConfigFile, index, cancellationToken))
                                                                                     .ToArray();

            (bool, ConfigFileDescriptor, ConfigFileBackupInfo)[] existingConfigs = evaluatedConfigs.Where(evaluatedConfig => evaluatedConfig.Item1).ToArray();

            // Item1 is whether the file exists, Item2 is the descriptor and Item3 is the backup
            // info. Only existing files are handed to the backup step.
            ConfigFileBackupInfo[] existingConfigInfos = existingConfigs.Select(configInfo => configInfo.Item3).ToArray();

            // This throws when any backup fails, so in that case nothing is migrated or created.
            // The results cover only files backed up in this run, not those skipped because a
            // backup already existed.
            IEnumerable<ConfigFileBackupResult> backupResults = await BackupConfigFilesIfNecessaryAsync(existingConfigInfos, cancellationToken).ConfigureAwait(false);

            ConfigFileDescriptor[] existingConfigFiles = existingConfigs.Select(existingConfig => existingConfig.Item2).ToArray();

            IEnumerable<ConfigFileDescriptor> faultedConfigFiles = Enumerable.Empty<ConfigFileDescriptor>();

            // With no existing files, faultedConfigFiles stays empty and only missing files are
            // considered for creation.
            if (existingConfigFiles.Any())
            {
                // The returned list holds every result. Successful migrations have already been
                // written back inside this call.
                IEnumerable<ConfigFileMigrationResult> migrationResults = MigrateOutdatedConfigFiles(existingConfigFiles);

                var faultedMigrations = migrationResults.Where(migrationResult => !migrationResult.SuccessfullyMigrated).ToList();

                if (faultedMigrations.Any())
                    await DeleteFaultedMigrationsVerboseAsync(faultedMigrations, backupResults.ToArray(), cancellationToken).ConfigureAwait(false);

                // Faulted files go to the creation step below along with the missing ones, whether
                // or not they were deleted.
                faultedConfigFiles = faultedMigrations.Select(migrationResult => migrationResult.FaultyConfigFileProxy.ConfigFileDescriptor)
                                                      .ToArray();
            }
            else
            {
                _logger.Info("There is nothing to migrate. All config files are up to date!");
            }

            // Example: descriptors A (missing), B (exists and migrates) and C (exists, migration
            // fails) give A and C here; B needs nothing more.
            IEnumerable<ConfigFileDescriptor> filesToCreate = evaluatedConfigs.Where(config => !config.Item1)
                                                                              .Select(config => config.Item2)
                                                                              .Concat(faultedConfigFiles);

            // Descriptors without CreateIfMissing are dropped, so a missing file of that kind
            // stays missing.
            ConfigFileDescriptor[] configFileDescriptors = filesToCreate.Where(configFile => configFile.CreateIfMissing).ToArray();

            if (configFileDescriptors.Any())
            {
                await CreateDefaultConfigFilesFromTemplateAsync(configFileDescriptors, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                _logger.Info("Creating default config files from according template.");
            }
        }

        /// <summary>
        /// Builds the per-file record used by the run. The last argument appends the 1-based
        /// position in the full managed list: the third descriptor named app.config gives
        /// app.config_3. The suffix therefore does not depend on which other files exist.
        /// </summary>
        private (bool, ConfigFileDescriptor, ConfigFileBackupInfo) CheckConfigFile(ConfigFileDescriptor configFileDescriptor, int fileIndex, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Runs once per descriptor, synchronously, while the caller's ToArray enumerates the
            // list.
            bool fileExists = _configFileProxyRepository.ConfigFileExists(configFileDescriptor);

            return (fileExists, configFileDescriptor, new ConfigFileBackupInfo(configFileDescriptor.AbsoluteConfigFilePath, configFileDescriptor.ConfigFileName, configFileDescriptor.FileIsOnLocalHost, $"{configFileDescriptor.ConfigFileName}_{fileIndex + 1}"));
        }

        /// <summary>
        /// Runs the synchronous repository call on the thread pool. The token only keeps the task
        /// from starting; it does not interrupt the call once running.
        /// </summary>
        private Task PrepareOutputDirectoryAsync(ConfigFileDescriptor configFileDescriptor, CancellationToken cancellationToken)
        {
            return Task.Run(() => { _configFileProxyRepository.PrepareOutputDirectory(configFileDescriptor); },
                            cancellationToken);
        }

        /// <summary>
        /// Same pattern as PrepareOutputDirectoryAsync. The caller prepares the output directory
        /// before this write.
        /// </summary>
        private Task WriteContentToFileAsync(ConfigFileDescriptor configFileDescriptor, string substitutedDefaultConfigFileContent, CancellationToken cancellationToken)
        {
            return Task.Run(() => { _configFileProxyRepository.CreateConfigFile(configFileDescriptor, substitutedDefaultConfigFileContent); },
                            cancellationToken);
        }

        /// <summary>
        /// Splits the infos into those whose backup already exists, which are only logged, and the
        /// rest, which go to the backup manager in one call.
        /// </summary>
        private async Task<IEnumerable<ConfigFileBackupResult>> BackupConfigFilesIfNecessaryAsync(IEnumerable<ConfigFileBackupInfo> existingConfigs, CancellationToken cancellationToken)
        {
            (bool AlreadyExists, ConfigFileBackupInfo Info)[] checkedBackups = existingConfigs
                                                                              .Select(existingConfig => CheckWhetherBackupDoesAlreadyExist(existingConfig, cancellationToken))
                                                                              .ToArray();

            foreach ((bool AlreadyExists, ConfigFileBackupInfo Info) existingBackup in checkedBackups.Where(backupInfo => backupInfo.AlreadyExists))
            {
                cancellationToken.ThrowIfCancellationRequested();

                _logger.Info($"Skipping backup for the config file {existingBackup.Info.ConfigFileNameAndPath} because the backup already exists.'");
            }

            ConfigFileBackupInfo[] remainingBackups = checkedBackups
                                                      .Where(existingBackup => !existingBackup.AlreadyExists)
                                                      .Select(backupInfo => backupInfo.Info)
                                                      .ToArray();

            // The backup manager is called even when remainingBackups is empty.
            ConfigFileBackupResult[] backupResults = (await _configFileBackupManager.BackupConfigFilesAsync(remainingBackups, cancellationToken)
                                                                                    .ConfigureAwait(false)).ToArray();

            // Infos of successful backups are written before the failure check, so a partly failed
            // run still records the backups it did make.
            var backupResultsToSafe = backupResults.Where(backupResult => backupResult.BackupWasSuccessful).Select(result => result.ConfigFileBackupInfo).ToList();
            if (backupResultsToSafe.Any())
            {
                await _configFileBackupManager.SafelyWriteBackupInfosAsync(backupResultsToSafe, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                _logger.Info($"No backup info to safe.");
            }

            ConfigFileBackupInfo[] backupFailures = backupResults.Where(backupResult => !backupResult.BackupWasSuccessful)
                                                                 .Select(backupResult => backupResult.ConfigFileBackupInfo)
                                                                 .ToArray();

            // Any failure aborts the whole run. The message joins the failed paths with
            // semicolons.
            if (backupFailures.Any())
                throw new Exception($"Aborting backup due to faulted backups. Following files could not be backed up: '{string.Join(";", backupFailures.Select(backupFailure => backupFailure.ConfigFileNameAndPath))}'.");

            // Holds successes and failures alike, but only for this run's backups, which is what
            // the deletion lookup searches.
            return backupResults;
        }

        private (bool AlreadyExists, ConfigFileBackupInfo Info) CheckWhetherBackupDoesAlreadyExist(ConfigFileBackupInfo existingConfig, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            return (_configFileBackupManager.DoesBackupFileAlreadyExist(existingConfig), existingConfig);
        }

        /// <summary>
        /// Steps run in a fixed order: fetch the substituted content, warn about leftover
        /// placeholders, prepare the directory, then write. Leftover placeholders only cause
        /// warnings, and the content is written as it is. The token is checked between steps, so a
        /// cancel stops the work before the next file operation.
        /// </summary>
        private async Task CreateDefaultConfigFileFromTemplateAsync(ConfigFileDescriptor configFileDescriptor, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string substitutedDefaultConfigFileContent =
                await _defaultConfigFileProvider.GetSubstitutedDefaultConfigFileContentAsync(configFileDescriptor.ConfigFileName, cancellationToken)
                                                .ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            string[] unsubstitutedPlaceholders = _defaultConfigFileProvider.GetPossiblyUnsubstitutedPlaceholders(substitutedDefaultConfigFileContent).ToArray();

            if (unsubstitutedPlaceholders.Any())
                LogMissingSubstitutions(configFileDescriptor.ConfigFileName, unsubstitutedPlaceholders);

            cancellationToken.ThrowIfCancellationRequested();

            await PrepareOutputDirectoryAsync(configFileDescriptor, cancellationToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            await WriteContentToFileAsync(configFileDescriptor, substitutedDefaultConfigFileContent, cancellationToken).ConfigureAwait(false);
        }

        private async Task CreateDefaultConfigFilesFromTemplateAsync(IEnumerable<ConfigFileDescriptor> configFileDescriptors, CancellationToken cancellationToken)
        {
            // Files are created one after another, not in parallel, so a failure or cancel on one
            // file stops the rest.
            foreach (ConfigFileDescriptor configFileDescriptor in configFileDescriptors)
            {
                _logger.Info($"Creating default config file '{configFileDescriptor.ConfigFilePathAndName}'.");
                await CreateDefaultConfigFileFromTemplateAsync(configFileDescriptor, cancellationToken).ConfigureAwait(false);
            }
        }


        private Task DeleteFaultedMigrationsVerboseAsync(ICollection<ConfigFileMigrationResult> faultedMigrations, IList<ConfigFileBackupResult> backupResults, CancellationToken cancellationToken)
        {
            return Task.Run(() => InternalDeleteFaultedMigrationsVerbose(backupResults, faultedMigrations, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Runs on a thread-pool thread via DeleteFaultedMigrationsVerboseAsync. If no backup
        /// result from this run matches a faulted file, the file is not deleted.
        /// </summary>
        private void InternalDeleteFaultedMigrationsVerbose(IList<ConfigFileBackupResult> backupResults, IEnumerable<ConfigFileMigrationResult> faultedMigrations, CancellationToken cancellationToken)
        {
            foreach (ConfigFileMigrationResult faultedMigration in faultedMigrations)
            {
                cancellationToken.ThrowIfCancellationRequested();

                string configFilePathAndName = faultedMigration.FaultyConfigFileProxy.ConfigFileDescriptor.ConfigFilePathAndName;

                _logger.WarnFormat("The following config file will be deleted '{0}' because it could not be migrated.", configFilePathAndName);
                _logger.Warn("It will be recreated with default values from the according template.");

                // Compares the backup info's ConfigFileNameAndPath with the descriptor's
                // ConfigFilePathAndName, ignoring case under the current culture. The first match
                // wins.
                ConfigFileBackupResult backupInfo = backupResults.FirstOrDefault(backupResult =>
                                                                                     string.Equals(
                                                                                         backupResult.ConfigFileBackupInfo.ConfigFileNameAndPath,
                                                                                         configFilePathAndName,
                                                                                         StringComparison.CurrentCultureIgnoreCase));
                if (backupInfo != null)
                {

                    _logger.InfoFormat("You can find a backup of the deleted config file under '{0}'.", _configFileBackupManager.GetBackupPathAndFileName(backupInfo.ConfigFileBackupInfo.BackupFileName));

                    _configFileProxyRepository.DeleteConfigFile(faultedMigration.FaultyConfigFileProxy);
                }
            }
        }

        private void LogMissingSubstitutions(string configFileName, IEnumerable<string> unsubstitutedPlaceholders)
        {
            _logger.Warn($"Please check possible unsubstituted placeholders in config file template '{configFileName}'.");
            _logger.Warn($"Unsubstituted placeholders are:'{string.Join(",", unsubstitutedPlaceholders)}'.");
        }

        /// <summary>
        /// Loads a proxy for each existing file and hands them all to the migration engine. ToList
        /// fixes the results, so the write-back below and the caller's filtering use one set of
        /// results.
        /// </summary>
        private IEnumerable<ConfigFileMigrationResult> MigrateOutdatedConfigFiles(IEnumerable<ConfigFileDescriptor> configFileDescriptors)
        {
            _logger.Info("Migrating existing config files...");

            // Select is lazy, so proxies are loaded only when the engine enumerates the sequence.
            var configFileProxies = configFileDescriptors.Select(configFileDescriptor => _configFileProxyRepository.LoadConfigFileRepresentation(configFileDescriptor));

            var configFileMigrationResults = _migrationEngine.SafelyExecuteConfigFileMigrationsFor(configFileProxies).ToList();

            OverwriteSuccessfullyMigratedConfigFiles(configFileMigrationResults);

            return configFileMigrationResults;
        }

        /// <summary>
        /// Writes only the up-to-date proxies of successful migrations. Failed files stay on disk
        /// unchanged until the deletion step handles them.
        /// </summary>
        private void OverwriteSuccessfullyMigratedConfigFiles(IEnumerable<ConfigFileMigrationResult> configFileMigrationResults)
        {
            IEnumerable<ConfigFileProxy> migratedConfigFileProxies = configFileMigrationResults.Where(migrationResult => migrationResult.SuccessfullyMigrated)
                                                                                               .Select(successfulMigrationResult => successfulMigrationResult.UpToDateConfigFileProxy);

            _configFileProxyRepository.WriteConfigFileRepresentations(migratedConfigFileProxies);
        }
    }
}
