/*
 * Prepares a SQL Server Compact database file for the data provider tests and describes the rows
 * those tests expect. The constructor builds the connection descriptor and five
 * ProvisioningJobItem objects whose Ids come from fixed Guid fields. Prepare resets the
 * configuration table and then the provisioning job table through CompactDataProvider. Each time
 * it deletes the known keys first and then saves the rows that must exist, so repeated runs start
 * from the same state. Cleanup copies the database file out to the tests project afterwards.
 */
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Data.SqlServerCe;
using System.IO;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// Sets up all sql compact specific test data needed to execute the unittests.
    /// </summary>
    internal class CompactDataProviderTestPackage : TestPackageBase
    {
        #region Constants

        /// <summary>
        /// A file name only, with no folder. The descriptor uses it as the data source, and Cleanup
        /// looks for it in the application base directory.
        /// </summary>
        private const string DATABASE_CRUD_OPERATIONS = "SidexisDBCrudOperations.sdf";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CompactDataProviderTestPackage()
        {
            // Gives the same kind of value as GetType().Name in the other packages, but it is
            // fixed at compile time.
            PackageName = nameof(CompactDataProviderTestPackage);
            // Every item below takes StartedAt from DateTime.Now at the moment it is built. The
            // stored start times are therefore local times from when the facade built this
            // package, not from when Prepare ran.
            DatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServerCe, $"Data Source={DATABASE_CRUD_OPERATIONS}");

            // Set up provisioning jobs
            CompactClientJobItemToAdd = new ProvisioningJobItem()
            {
                Id = CompactClientJobItemToAddId,
                PackageId = Constants.PackageId,
                Package = Constants.Package,
                VersionId = Constants.VersionIdCurrent,
                Version = Constants.CurrentDbschemaVersion,
                Tenant = Constants.Tenant,
                StartedAt = DateTime.Now,
                IsContinuation = false,
                JobType = ProvisioningJobType.Uninstall,
                TargetType = ProvisioningSystemType.Client,
                Target = "toAdd",
                JobStatus = ProvisioningJobStatus.Success,

                // Migration status flags.
                GlobalConfigurationMigrationStatus = 0,
                StationConfigurationMigrationStatus = 0,
                PluginConfigurationMigrationStatus = 0,
            };

            // Only the update item fills the database, service and file share fields. Its numeric
            // fields get the distinct values 4 through 15, with 13 to 15 on the migration flags,
            // so a value written to or read from the wrong column would not match after a round
            // trip. IsContinuation is true only on this item.
            CompactClientJobItemToUpdate = new ProvisioningJobItem()
            {
                // DataModelJobItem properties.
                Id = CompactClientJobItemToUpdateId,
                PackageId = Constants.PackageId,
                Package = Constants.Package,
                VersionId = Constants.VersionIdCurrent,
                Version = Constants.CurrentDbschemaVersion,
                Tenant = Constants.Tenant,
                StartedAt = DateTime.Now,
                IsContinuation = true,
                JobType = ProvisioningJobType.Uninstall,
                TargetType = ProvisioningSystemType.Client,
                Target = "toUpdate",
                JobStatus = ProvisioningJobStatus.Success,

                // Database configuration properties.
                DbServer = "DbServer",
                DbSqlServerInstance = "DbSqlCompactServerInstance",
                DbPort = 4,
                DbSqlServerAuthenticationMode = 5,
                DbSqlServerNetworkProtocol = 6,
                DbSqlServerBrowserIsActive = true,
                DbSqlServerAdminUser = "DbSqlServerAdminUser",
                DbSqlServerAdminPassword = "DbSqlServerAdminPassword",
                DbSqlServerStandardUser = "DbSqlServerStandardUser",
                DbSqlServerStandardPassword = "DbSqlServerStandardPassword",
                DbSqlServerIsIntegratedSecurityAvailable = false,
                DbSqlServerSeedUser = "DbSqlServerSeedUser",
                DbSqlServerSeedPassword = "DbSqlServerSeedPassword",
                DbSqlServerWindowsAdmins = "DbSqlServerWindowsAdmins",
                DbSqlServerWindowsStandardUsers = "DbSqlServerWindowsStandardUsers",
                DbBackupShare = "DbBackupShare",
                DbBackupTime = new TimeSpan(14, 23, 0),
                DbBackupIntervallHours = 7,
                DbBackupRetentionDays = 8,

                // Service configuration properties.
                ServiceHostType = 9,
                ServiceUriHostName = "ServiceUriHostName",
                ServiceUriScheme = "UriScheme",
                ServiceUriPort = 10,
                ServiceUriSslPort = 11,
                ServiceUriHostHeader = "ServiceUriHostHeader",
                ServiceUriRootPath = "ServiceUriRootPath",
                WindowsServiceUserType = 12,
                WindowsServiceUserName = "WindowsServiceUserName",
                WindowsServicePassword = "WindowsServicePassword",

                // File share properties.
                PdataPath = "PdataPath",
                PdataShareIsOnNas = true,
                PdataShareUsers = "PdataShareUsers",
                DeploymentPath = "DeploymentPath",
                DeploymentShareIsOnNas = true,
                DeploymentShareUsers = "DeploymentShareUsers",

                // Migration status flags.
                GlobalConfigurationMigrationStatus = 13,
                StationConfigurationMigrationStatus = 14,
                PluginConfigurationMigrationStatus = 15,
            };

            // PrepareProvisioningJobTable saves this item, so a delete test finds a row with this
            // Id. The add item is only deleted there and never saved, so an add test starts with
            // no row for its Id.
            CompactClientJobItemToDelete = new ProvisioningJobItem()
            {
                Id = CompactClientJobItemToDeleteId,
                PackageId = Constants.PackageId,
                Package = Constants.Package,
                VersionId = Constants.VersionIdCurrent,
                Version = Constants.CurrentDbschemaVersion,
                Tenant = Constants.Tenant,
                StartedAt = DateTime.Now,
                IsContinuation = false,
                JobType = ProvisioningJobType.Uninstall,
                TargetType = ProvisioningSystemType.Client,
                Target = "toDelete",
                JobStatus = ProvisioningJobStatus.Success,

                // Migration status flags.
                GlobalConfigurationMigrationStatus = 0,
                StationConfigurationMigrationStatus = 0,
                PluginConfigurationMigrationStatus = 0,
            };

            // The two retrieve items differ in TargetType (Client here, Server below) and in
            // Target, and Prepare saves both.
            CompactClientJobItemToRetrieve = new ProvisioningJobItem()
            {
                // DataModelJobItem properties.
                Id = CompactClientJobItemToRetrieveId,
                PackageId = Constants.PackageId,
                Package = Constants.Package,
                VersionId = Constants.VersionIdCurrent,
                Version = Constants.CurrentDbschemaVersion,
                Tenant = Constants.Tenant,
                StartedAt = DateTime.Now,
                IsContinuation = false,
                JobType = ProvisioningJobType.Uninstall,
                TargetType = ProvisioningSystemType.Client,
                Target = "clientToRetrieve",
                JobStatus = ProvisioningJobStatus.Success,

                // Migration status flags.
                GlobalConfigurationMigrationStatus = 0,
                StationConfigurationMigrationStatus = 0,
                PluginConfigurationMigrationStatus = 0,
            };

            // The only item with TargetType Server; every other item targets the client.
            CompactServerJobItemToRetrieve = new ProvisioningJobItem()
            {
                Id = CompactServerJobItemToRetrieveId,
                PackageId = Constants.PackageId,
                Package = Constants.Package,
                VersionId = Constants.VersionIdCurrent,
                Version = Constants.CurrentDbschemaVersion,
                Tenant = Constants.Tenant,
                StartedAt = DateTime.Now,
                IsContinuation = false,
                JobType = ProvisioningJobType.Uninstall,
                TargetType = ProvisioningSystemType.Server,
                Target = "serverToRetrieve",
                JobStatus = ProvisioningJobStatus.Success,

                // Migration status flags.
                GlobalConfigurationMigrationStatus = 0,
                StationConfigurationMigrationStatus = 0,
                PluginConfigurationMigrationStatus = 0,
            };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set once in the constructor; every provider call in this class uses it.
        /// </summary>
        public DatabaseDescriptor DatabaseDescriptor { get; private set; }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Instance field initializers run before the constructor body, so these Ids are already
        /// set when the constructor builds the items from them.
        /// </summary>
        public readonly Guid
            CompactClientJobItemToAddId = Guid.Parse("bac0526a-8f87-4942-b392-cba9fed95a39"),
            CompactClientJobItemToUpdateId = Guid.Parse("3D8B150B-3D8C-41F1-B9A0-C392CE6B47DF"),
            CompactClientJobItemToDeleteId = Guid.Parse("e3b2b7c9-b615-44fb-9349-1485c1121663"),
            CompactClientJobItemToRetrieveId = Guid.Parse("99126B59-6A98-41D5-92D0-5E9441B5579D"),
            CompactServerJobItemToRetrieveId = Guid.Parse("61a6c2ca-4433-4d79-92cc-177e2f9deb9f");

        //Database configuration entries setup.
        public readonly ProvisioningJobItem
            CompactClientJobItemToAdd,
            CompactClientJobItemToUpdate,
            CompactClientJobItemToDelete;

        //Database configuration query setup.
        public readonly ProvisioningJobItem
            CompactClientJobItemToRetrieve,

            //Server configuration entries query setup.
            CompactServerJobItemToRetrieve;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Configuration rows are reset before provisioning job rows. The two steps build separate
        /// provider instances and share nothing but DatabaseDescriptor.
        /// </summary>
        public override void Prepare()
        {
            PrepareConfigurationTable();
            PrepareProvisioningJobTable();
        }

        /// <summary>
        /// Copies the working database over any earlier copy. It goes to the tests project's
        /// TestData folder as Out_SidexisDBCrudOperations.sdf, three levels above the base
        /// directory. Example: base X\Env\bin\Debug\ becomes
        /// X\VelnoLin.Infrastructure.DatabaseManagement.Tests\TestData\. File.Copy throws if the
        /// source file or the target folder is missing.
        /// </summary>
        public override void Cleanup()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_CRUD_OPERATIONS), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $@"..\..\..\VelnoLin.Infrastructure.DatabaseManagement.Tests\TestData\Out_{DATABASE_CRUD_OPERATIONS}"), true);
        }

        /// <summary>
        /// Leaves the client group of the configuration table in a known state: itemtoadd absent,
        /// itemtoupdate holding initialvalue, and itemtodelete holding value.
        /// </summary>
        private void PrepareConfigurationTable()
        {
            // A new CompactDataProvider with a fresh CompactQueryHelper is built on each Prepare.
            var provider = new CompactDataProvider(new CompactQueryHelper());
            // The deletes only need GroupKey and Key, so no Value is set on these items.
            var configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Client, Key = "itemtoadd" };

            // Delete and Save both return errorMessage through out.
            provider.DeleteConfigurationItem(DatabaseDescriptor, configurationItem, out string errorMessage);
            // errorMessage goes to TestHelper.ThrowOnError after every single call, so the
            // sequence is checked step by step rather than once at the end.
            TestHelper.ThrowOnError(errorMessage);

            // Tests that look these rows up must use the same lower case key spellings.
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Client, Key = "itemtoupdate" };
            provider.DeleteConfigurationItem(DatabaseDescriptor, configurationItem, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Client, Key = "itemtodelete" };
            provider.DeleteConfigurationItem(DatabaseDescriptor, configurationItem, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            // Saving happens only after all three deletes, so both saved rows are written fresh
            // even if an earlier run left them with other values.
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Client, Key = "itemtoupdate", Value = "initialvalue" };
            provider.SaveConfigurationItem(DatabaseDescriptor, configurationItem, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Client, Key = "itemtodelete", Value = "value" };
            provider.SaveConfigurationItem(DatabaseDescriptor, configurationItem, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);
        }

        /// <summary>
        /// Removes all five job Ids first and then saves four of them; the add item is left out of
        /// the saves.
        /// </summary>
        private void PrepareProvisioningJobTable()
        {
            var provider = new CompactDataProvider(new CompactQueryHelper());

            // Deletes work by Id alone; the items' other fields play no part here.
            provider.DeleteProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToAdd.Id, out string errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.DeleteProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToUpdate.Id, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.DeleteProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToDelete.Id, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.DeleteProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToRetrieve.Id, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.DeleteProvisioningJobItem(DatabaseDescriptor, CompactServerJobItemToRetrieve.Id, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            // The saves use the full item objects, so the update item's database, service and
            // share values are what the tests first read back.
            provider.SaveProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToUpdate, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.SaveProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToDelete, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.SaveProvisioningJobItem(DatabaseDescriptor, CompactClientJobItemToRetrieve, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            provider.SaveProvisioningJobItem(DatabaseDescriptor, CompactServerJobItemToRetrieve, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);
        }

        #endregion Methods
    }
}
