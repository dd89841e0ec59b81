using System.Linq;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
	/// <summary>
	/// Instances of this type helps in applying and executing a set of <see cref="ConfigFileMigrationRule"/>.
	/// </summary>
	public class ConfigFileMigrationEngine
	{
		private readonly System.Version _currentS4Version;
		private readonly VelnoLin.Tools.Extensions.Logging.Contracts.ILogger _logger;

		/// <summary>
		/// This maps a config file name to its rule chain. Lookup uses the default string comparer,
		/// which is case-sensitive.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ConfigFileMigrationRule>> _rules;

		/// <summary>
		/// Creates a new <see cref="ConfigFileMigrationEngine"/>.
		/// </summary>
		/// <param name="logger">An instance of <see cref="VelnoLin.Tools.Extensions.Logging.Contracts"/>.</param>
		/// <param name="currentS4Version">The version of S4 that the configuration files should be migrated to.</param>
		public ConfigFileMigrationEngine(VelnoLin.Tools.Extensions.Logging.Contracts.ILogger logger, System.Version currentS4Version)
		{
			_logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
			// This value is not null-checked. It is used only in log messages, and it does not
			// limit which rules run.
			_currentS4Version = currentS4Version;
			_rules = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ConfigFileMigrationRule>>();
		}

		/// <summary>
		/// Adds a chain of <see cref="ConfigFileMigrationRule"/> for the <paramref name="configFileNameToApplyTo"/>.
		/// </summary>
		/// <param name="configFileNameToApplyTo">The configuration file name to apply the rule for.</param>
		/// <param name="ruleChain">The rule chain to be applied to the configuration file.</param>
		/// <returns>An instance of <see cref="ConfigFileMigrationEngine"/>.</returns>
		public ConfigFileMigrationEngine AddMigrationRule(string configFileNameToApplyTo, System.Collections.Generic.List<ConfigFileMigrationRule> ruleChain)
		{
			// Dictionary.Add throws on a duplicate file name, so each file name can have only one
			// chain. The list is stored by reference, so later changes to it affect the
			// migrations.
			_rules.Add(configFileNameToApplyTo, ruleChain);
			return this;
		}

		/// <summary>
		/// Safely executes migrations in terms of not risking exceptions being thrown. Failed migrations will be listed in the return value.
		/// </summary>
		/// <param name="configFileProxies">The set of <see cref="VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy"/> to apply migrations on.</param>
		/// <returns>The set of <see cref="ConfigFileMigrationResult"/>.</returns>
		public System.Collections.Generic.IEnumerable<ConfigFileMigrationResult> SafelyExecuteConfigFileMigrationsFor(System.Collections.Generic.IEnumerable<VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy> configFileProxies)
		{
			// The sequence is lazy, so nothing runs until it is enumerated, and each enumeration
			// runs every migration again. Only the per-file call catches exceptions. A null
			// sequence or a null element still throws.
			return configFileProxies.Select(SafelyExecuteConfigFileMigrationFor);
		}

		/// <summary>
		/// Safely executes migration for the given <paramref name="configFileProxy"/> in terms of not risking exceptions being thrown.
		/// </summary>
		/// <param name="configFileProxy">The configuration file to apply the migration on.</param>
		/// <returns>The <see cref="ConfigFileMigrationResult"/>.</returns>
		public ConfigFileMigrationResult SafelyExecuteConfigFileMigrationFor(VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy configFileProxy)
		{
			var migrationResult = default(ConfigFileMigrationResult);

			try
			{
				migrationResult = new ConfigFileMigrationResult(ExecuteConfigFileMigrationFor(configFileProxy));
			}
			catch (System.Exception exception)
			{
				// This message reads ConfigFileDescriptor again, so a null proxy or descriptor
				// throws from inside the catch block and escapes the safe path.
				_logger.Error("The configuration file cannot be migrated '" + configFileProxy.ConfigFileDescriptor.ConfigFilePathAndName + "'.", exception);
				migrationResult = new ConfigFileMigrationResult(configFileProxy, exception.Message);
			}

			return migrationResult;
		}

		/// <summary>
		/// Executes migration for the given <paramref name="configFileProxy"/>.
		/// </summary>
		/// <param name="configFileProxy">The configuration file to apply the migration on.</param>
		/// <returns>The <see cref="VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy"/> containing the migrated content.</returns>
		public VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy ExecuteConfigFileMigrationFor(VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy configFileProxy)
		{
			var configFileName = configFileProxy.ConfigFileDescriptor.ConfigFileName;

			// A file name with no registered chain is an error, even when the file is already
			// current. In safe mode this is caught and reported as a failed result.
			if (!_rules.TryGetValue(configFileName, out var ruleChain))
				throw new System.ArgumentException("Cannot find migration rule for config file '" + configFileName + "'.");

			_logger.Info(string.Format("Migrating configuration file {0} from V{1} to V{2}", configFileName, configFileProxy.ConfigFileMetadata.CurrentS4Version, _currentS4Version));

			// Rules are kept when ValidForVersion is greater than the file's stored version, so
			// a rule equal to that version does not run again. For a file at 2.1 with rules
			// 2.0, 2.1 and 3.0, only the rule 3.0 runs. The upper bound is not
			// _currentS4Version.
			System.Collections.Generic.IEnumerable<ConfigFileMigrationRule> rules = ruleChain.Where(rule => rule.ValidForVersion > configFileProxy.ConfigFileMetadata.CurrentS4Version)
																							 .OrderBy(rule => rule.ValidForVersion);

			VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy migratedConfigurationFile = configFileProxy;

			using (var enumerator = rules.GetEnumerator())
				while (enumerator.MoveNext())
				{
					var rule = enumerator.Current;
					_logger.Info(string.Format("Applying rule {0} on configuration file '{1}'.", rule.ValidForVersion, configFileName));
					// Each rule receives the output of the one before it, so the ordering above
					// decides the result. A rule that throws stops the chain, and no partial
					// result is returned.
					migratedConfigurationFile = ApplyRuleOn(migratedConfigurationFile, rule);
				}

			return migratedConfigurationFile;
		}

		/// <summary>
		/// Applies migration rule <paramref name="ruleToApply"/> to <paramref name="applyOnConfigFile"/>.
		/// </summary>
		/// <param name="applyOnConfigFile">The configuration file to apply the migration on.</param>
		/// <param name="ruleToApply">The migration rule to apply.</param>
		private static VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy ApplyRuleOn(VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy applyOnConfigFile, ConfigFileMigrationRule ruleToApply)
		{
			string transformedFile = ruleToApply.ApplyRule(applyOnConfigFile.Content);

			// The new proxy's metadata takes the rule's version and not _currentS4Version. After
			// the last rule the file reports that rule's version. When no rule applies, the
			// original proxy is returned unchanged.
			return new VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.ConfigFileProxy(applyOnConfigFile.ConfigFileDescriptor,
																									new VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.Metadata.ConfigFileMetadata(ruleToApply.ValidForVersion),
																									transformedFile);
		}
	}
}
