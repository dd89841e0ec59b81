/*
 * Holds the outcome of migrating one config file, either a failure with the original proxy and a
 * reason or a success with the migrated proxy. The fields are readonly, so a result never changes
 * after construction.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
    public class ConfigFileMigrationResult
    {
        readonly bool _successfullyMigrated;
        readonly ConfigFileProxy _faultyConfigFileProxy;
        readonly ConfigFileProxy _upToDateConfigFileProxy;
        readonly string _migrationFaultReason;

        /// <summary>
        /// Failure constructor: UpToDateConfigFileProxy stays null, so check SuccessfullyMigrated
        /// before choosing which proxy to read.
        /// </summary>
        public ConfigFileMigrationResult(ConfigFileProxy originalConfigFileProxy, string migrationFaultReason)
        {
            _successfullyMigrated = false;
            _faultyConfigFileProxy = originalConfigFileProxy;
            _migrationFaultReason = migrationFaultReason;
        }

        /// <summary>
        /// Success constructor: FaultyConfigFileProxy and MigrationFaultReason stay null.
        /// </summary>
        public ConfigFileMigrationResult(ConfigFileProxy upToDateConfigFileProxy)
        {
            _successfullyMigrated = true;
            _upToDateConfigFileProxy = upToDateConfigFileProxy;
        }

        public bool SuccessfullyMigrated => _successfullyMigrated;
        public ConfigFileProxy FaultyConfigFileProxy => _faultyConfigFileProxy;
        public ConfigFileProxy UpToDateConfigFileProxy => _upToDateConfigFileProxy;
        public string MigrationFaultReason => _migrationFaultReason;
    }
}
