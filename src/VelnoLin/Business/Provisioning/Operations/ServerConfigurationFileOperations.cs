/*
 * Creates or updates a server's managed configuration files from a request. It validates the
 * request, then builds several collaborators whose paths all sit under the request's install
 * location: a text substitution engine, a migration engine loaded with rules, file descriptors, a
 * default template provider and a backup manager. It then hands them to a
 * ConfigurationFileManager. The single substitution engine built from the request's rule set feeds
 * the migration rule repository, the descriptor conversion and the template provider, so all three
 * apply the same substitutions. The token is checked after each stage, so cancellation is honoured
 * before the file manager is reached.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Business.Provisioning.VersionedConfiguration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFileBackup;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Serialization;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Holds only static members, so it is used without creating an instance.
    /// </summary>
    public abstract class ServerConfigurationFileOperations
    {
        /// <summary>
        /// Assert runs before any path or engine is built, so a request it rejects fails before any
        /// configuration file work begins.
        /// </summary>
        public static async Task CreateOrUpdateConfigurationFilesAsync(ILogger logger,
                                                                       IAdjustServerConfigurationFiles request,
                                                                       CancellationToken cancellationToken)
        {
            // Validate request...
            AdjustServerConfigurationFilesValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            // Execute config substitution asynchronously...
            await ExecuteConfigurationFileSubstitutionAsync(logger: logger,
                                                            config: request,
                                                            cancellationToken: cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Every input is read from below
        /// InstallLocation\Installation\Provisioning\Configuration\Management\CreateOrUpdate:
        /// migration rules from MigrationRules, descriptors from ManagedServerConfigFiles.xml and
        /// templates from ConfigTemplates. For an install location of C:\App, descriptors are read
        /// from
        /// C:\App\Installation\Provisioning\Configuration\Management\CreateOrUpdate\ManagedServerConfigFiles.xml.
        /// </summary>
        private static async Task ExecuteConfigurationFileSubstitutionAsync(ILogger logger,
                                                                            IAdjustServerConfigurationFiles config,
                                                                            CancellationToken cancellationToken)
        {
            // Prepare install directories...
            string managedConfigFilesFolderPath = Path.Combine(config.InstallLocation,
                                                                               "Installation",
                                                                               "Provisioning",
                                                                               "Configuration",
                                                                               "Management",
                                                                               "CreateOrUpdate");
            cancellationToken.ThrowIfCancellationRequested();

            // Build substitution engine...
            var textSubstitutionEngine = new TextSubstitutionEngine()
                .ConfigureServerConfigFileTextSubstitution(config.ToServerTextSubstitutionRuleSet());
            cancellationToken.ThrowIfCancellationRequested();

            // Build config file migration engine...
            string migrationRuleSubDir = Path.Combine(managedConfigFilesFolderPath, "MigrationRules");
            // The rule repository and the engine both receive CurrentS4Version. The repository
            // also takes its parameters from the substitution engine built above, so it must be
            // created after that engine.
            var migrationEngineRepository = new ConfigFileMigrationRuleRepository(logger, textSubstitutionEngine.ToConfigFileMigrationParameter(), config.CurrentS4Version);
            var migrationEngine = new ConfigFileMigrationEngine(logger, config.CurrentS4Version);
            // Configuration is awaited here, so the engine is fully set up from the MigrationRules
            // folder before it is passed to the file manager at the end.
            await
                ConfigFileMigrationEngineConfigurator
                    .ConfigureEngineAsync(migrationEngine, migrationRuleSubDir, migrationEngineRepository, cancellationToken)
                    .ConfigureAwait(false);
            // Each stage ends with a cancellation check, so a cancelled token stops the run
            // between stages rather than partway through the file manager's work.
            cancellationToken.ThrowIfCancellationRequested();

            // Load managed config file descriptors...
            var managedConfigFileDescriptors =
                ManagedConfigFileDescriptorRepository
                    .LoadManagedConfigFileDescriptors(Path.Combine(managedConfigFilesFolderPath, "ManagedServerConfigFiles.xml"))
                    // Convert to managed config files...
                    .ToManagedConfigFiles(textSubstitutionEngine);
            cancellationToken.ThrowIfCancellationRequested();

            // Setup default file provider...
            var defaultConfigFileProvider = new DefaultConfigFileProvider(Path.Combine(managedConfigFilesFolderPath, "ConfigTemplates"), textSubstitutionEngine);
            cancellationToken.ThrowIfCancellationRequested();

            // Prepare temporary backup folder...
            string pathToTemporaryBackupRootDirectory = Path.Combine(config.InstallLocation,
                                                                                 "ConfigBackups",
                                                                                 config.WizardStartTimeStamp.ToString("yyyyMMdd_HHmmss"));
            // The backup folder above is named from WizardStartTimeStamp as eight date digits, an
            // underscore and six 24-hour time digits. Runs whose start stamps fall in the same
            // second therefore resolve to the same backup folder.
            cancellationToken.ThrowIfCancellationRequested();

            // Build config file backup manager...
            var configFileBackupManager = new ImpersonationCapableConfigurationFileBackupManager(logger,
                                                                                                 pathToTemporaryBackupRootDirectory,
                                                                                                 config.ImpersonationUserCredentials);
            // The backup manager above and the proxy repository below are both given
            // config.ImpersonationUserCredentials, so backups and config file access are set up
            // with the same credentials.
            cancellationToken.ThrowIfCancellationRequested();

            // Create or update config files...
            await new ConfigurationFileManager(
                    logger,
                    managedConfigFileDescriptors,
                    defaultConfigFileProvider,
                    configFileBackupManager,
                    new ImpersonationCapableConfigFileProxyRepository(logger: logger,
                                                                      impersonationUserCredentials: config.ImpersonationUserCredentials),
                    migrationEngine
                )
                .CreateOrUpdateConfigFilesAsync(cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
