/*
 * Validates a client configuration request and then creates or updates that client's configuration
 * files. It builds one text substitution engine from the request. That engine is shared by the
 * managed file list, the default templates and the migration rule parameters. The same folder
 * under the install location supplies the managed file list, templates, backups and migration
 * rules. A single ConfigurationFileManager then does the file work, and cancellation is checked
 * between setup stages.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Business.Provisioning.Extensions;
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

namespace VelnoLin.Business.Provisioning.Operations;

public abstract class ClientConfigurationFileOperations
{
    /// <summary>
    /// Validates the request and creates or updates the client configuration files.
    /// </summary>
    public static async Task CreateOrUpdateConfigurationFilesAsync(ILogger logger, IAdjustClientConfigurationFiles request, CancellationToken cancellationToken)
    {
        // Validation runs before any path is built from the request's install location.
        AdjustClientConfigurationFilesValidation.Assert(request);

        cancellationToken.ThrowIfCancellationRequested();

        await ExecuteConfigurationFileSubstitutionAsync(logger, request, cancellationToken).ConfigureAwait(false);
    }

    private static async Task ExecuteConfigurationFileSubstitutionAsync(ILogger logger, IAdjustClientConfigurationFiles config, CancellationToken cancellationToken)
    {
        // Every input read below sits under this one fixed folder, so the relative layout of the
        // installation must match these segment names.
        var sourceRoot = Path.Combine(config.InstallLocation, "Installation", "Provisioning", "Configuration", "Management", "CreateOrUpdate");

        // A single engine is built here so that descriptors, templates and migration parameters
        // all resolve the same substitution rules.
        var substitutionEngine = new TextSubstitutionEngine().ConfigureClientConfigFileTextSubstitution(config.ToClientTextSubstitutionRuleSet());

        cancellationToken.ThrowIfCancellationRequested();

        var managedDescriptors = ManagedConfigFileDescriptorRepository.LoadManagedConfigFileDescriptors(Path.Combine(sourceRoot, "ManagedClientConfigFiles.xml"));

        var managedConfigFiles = managedDescriptors.ToManagedConfigFiles(substitutionEngine);

        cancellationToken.ThrowIfCancellationRequested();

        var defaultProvider = new DefaultConfigFileProvider(Path.Combine(sourceRoot, "ConfigTemplates"), substitutionEngine);

        // The "yyyyMMdd_HHmmss" format gives a sortable folder name with the year, month and day,
        // an underscore, then 24-hour time to the second, so runs started in different seconds
        // back up to separate folders.
        var backupManager = new VersionedConfiguration.ConfigFileBackup.ConfigurationFileBackupManager(logger, Path.Combine(sourceRoot, "ConfigBackups", config.WizardStartTimeStamp.ToString("yyyyMMdd_HHmmss")));

        cancellationToken.ThrowIfCancellationRequested();

        // The engine and its rule repository both receive CurrentS4Version, and configuration is
        // awaited before the manager is built because the manager needs the finished engine.
        var migrationEngine = await ConfigFileMigrationEngineConfigurator.ConfigureEngineAsync(
            new ConfigFileMigrationEngine(logger, config.CurrentS4Version),
            Path.Combine(sourceRoot, "MigrationRules"),
            new ConfigFileMigrationRuleRepository(logger, substitutionEngine.ToConfigFileMigrationParameter(), config.CurrentS4Version),
            cancellationToken).ConfigureAwait(false);

        var proxyRepository = new ConfigFileProxyRepository(logger);

        // All collaborators built above are handed over here; the creation, backup, migration and
        // proxy work happens inside CreateOrUpdateConfigFilesAsync.
        await new ConfigurationFileManager(logger, managedConfigFiles, defaultProvider, backupManager, proxyRepository, migrationEngine).CreateOrUpdateConfigFilesAsync(cancellationToken).ConfigureAwait(false);
    }
}
