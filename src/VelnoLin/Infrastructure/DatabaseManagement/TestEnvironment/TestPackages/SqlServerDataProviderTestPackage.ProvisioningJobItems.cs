/*
 * Builds fixed provisioning job fixtures for SqlServerDataProvider tests and resets a local SQL
 * Server database to a known state before those tests run. The constructor checks the artefact
 * model, creates a handler from it, derives the CRUD database descriptor and fills five
 * ProvisioningJobItem fixtures that carry fixed ids. Prepare then sets up the CRUD database with
 * the default schema script, resets the Unittest configuration rows and resets the job rows, in
 * that order. Tests read the public fixtures, ids, DatabaseCrudOperations and
 * LocalDatabaseDescriptor to find the rows that Prepare left behind.
 */
using System;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>Test package providing data for <see cref="SqlServerDataProvider"/>.</summary>
    internal class SqlServerDataProviderTestPackage : TestPackageBase
    {
        #region Fields

        /// <summary>
        /// Local SQL Server artefact model; it supplies both the default database descriptor and
        /// the schema definition script that PrepareLocalDatabase runs.
        /// </summary>
        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel;
        /// <summary>
        /// Built once in the constructor from the same artefact model; in this file only
        /// PrepareLocalDatabase uses it.
        /// </summary>
        private readonly SqlServerHandler _localSqlServerHandler;

        /// <summary>
        /// Job fixtures built in the constructor. Prepare stores the ToUpdate, ToDelete and both
        /// ToRetrieve items, while ToAdd is only deleted and never saved again, so it is absent
        /// from the table when tests start.
        /// </summary>
        public readonly ProvisioningJobItem SqlServerClientJobItemToAdd;
        /// <summary>
        /// Unlike the other four fixtures, this one fills the Db, Service, WindowsService, Pdata
        /// and Deployment fields with distinct values.
        /// </summary>
        public readonly ProvisioningJobItem SqlServerClientJobItemToUpdate;
        public readonly ProvisioningJobItem SqlServerClientJobItemToDelete;
        public readonly ProvisioningJobItem SqlServerClientJobItemToRetrieve;
        /// <summary>
        /// The only fixture whose TargetType is Server; the other four all target Client.
        /// </summary>
        public readonly ProvisioningJobItem SqlServerServerJobItemToRetrieve;

        /// <summary>
        /// Fixed ids make every Prepare run address the same rows, so the deletes in
        /// PrepareLocalProvisioningJobTable remove whatever an earlier run saved. Field
        /// initializers run before the constructor body, so these ids are already set when the
        /// fixtures copy them into Id.
        /// </summary>
        public readonly Guid SqlServerClientJobItemToAddId = Guid.Parse("bac0526a-8f87-4942-b392-cba9fed95a39");
        public readonly Guid SqlServerClientJobItemToUpdateId = Guid.Parse("3D8B150B-3D8C-41F1-B9A0-C392CE6B47DF");
        public readonly Guid SqlServerClientJobItemToDeleteId = Guid.Parse("e3b2b7c9-b615-44fb-9349-1485c1121663");
        public readonly Guid SqlServerClientJobItemToRetrieveId = Guid.Parse("99126B59-6A98-41D5-92D0-5E9441B5579D");
        public readonly Guid SqlServerServerJobItemToRetrieveId = Guid.Parse("61a6c2ca-4433-4d79-92cc-177e2f9deb9f");

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="SqlServerDataProviderTestPackage"/> class.</summary>
        /// <param name="localSqlServerTestArtefactModel">The <see cref="SqlServerTestArtefactModel"/>.</param>
        public SqlServerDataProviderTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel)
        {
            // Rejects a null model before any handler or descriptor is built from it.
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);

            PackageName = "SqlServerDataProviderTestPackage";

            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            // The handler keeps its own reference to the model that was passed in; the field above
            // holds the same instance.
            _localSqlServerHandler = new SqlServerHandler(_localSqlServerTestArtefactModel);

            // Uses the same CRUD database name that PrepareLocalDatabase prepares, so the
            // descriptor points at the database that Prepare sets up. Every provider call in the
            // preparation methods receives this descriptor.
            LocalDatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true, DatabaseCrudOperations);

            // Minimal client fixture with only identity, package, version, tenant and status
            // fields, and all three migration steps NotStarted. StartedAt is read from local time
            // as each initializer runs, so the five fixtures can differ slightly and change from
            // run to run.
            SqlServerClientJobItemToAdd = new ProvisioningJobItem
                                                {
                                                    Id = SqlServerClientJobItemToAddId,
                                                    PackageId = Constants.PackageId,
                                                    Package = "Unittest Package",
                                                    VersionId = Constants.VersionIdCurrent,
                                                    Version = "5.8", 
                                                    Tenant = "Unittest Tenant",
                                                    StartedAt = DateTime.Now,
                                                    IsContinuation = false,
                                                    JobType = JobType.Provision,
                                                    TargetType = JobTargetType.Client,
                                                    Target = "toAdd",
                                                    JobStatus = JobStatus.Done,
                                                    GlobalConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                    StationConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                    PluginConfigurationMigrationStatus = JobStepStatus.NotStarted
                                                };

            // DbBackupTime adds 14 hours and 23 minutes into a TimeSpan of 14:23:00. The three
            // migration statuses are cast from 13, 14 and 15; a C# cast stores that number in the
            // enum whether or not a named member has it. IsContinuation is true only on this
            // fixture.
            SqlServerClientJobItemToUpdate = new ProvisioningJobItem
                                                 {
                                                     Id = SqlServerClientJobItemToUpdateId,
                                                     PackageId = Constants.PackageId,
                                                     Package = "Unittest Package",
                                                     VersionId = Constants.VersionIdCurrent,
                                                     Version = "5.8", 
                                                     Tenant = "Unittest Tenant",
                                                     StartedAt = DateTime.Now,
                                                     IsContinuation = true,
                                                     JobType = JobType.Provision,
                                                     TargetType = JobTargetType.Client,  
                                                     Target = "toUpdate",
                                                     JobStatus = JobStatus.Done,
                                                     DbServer = "DbServer",
                                                     DbSqlServerInstance = "DbSqlServerInstance",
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
                                                     DbBackupTime = TimeSpan.FromHours(14) + TimeSpan.FromMinutes(23),
                                                     DbBackupIntervallHours = 7,
                                                     DbBackupRetentionDays = 8,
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
                                                     PdataPath = "PdataPath",
                                                     PdataShareIsOnNas = true,
                                                     PdataShareUsers = "PdataShareUsers",
                                                     DeploymentPath = "DeploymentPath",
                                                     DeploymentShareIsOnNas = true,
                                                     DeploymentShareUsers = "DeploymentShareUsers",
                                                     GlobalConfigurationMigrationStatus = (JobStepStatus)13,
                                                     StationConfigurationMigrationStatus = (JobStepStatus)14,
                                                     PluginConfigurationMigrationStatus = (JobStepStatus)15
                                                 };

            // Prepare saves this fixture, so its row exists when tests start. Apart from that it
            // has the same minimal shape as ToAdd, with Target "toDelete".
            SqlServerClientJobItemToDelete = new ProvisioningJobItem
                                                 {
                                                     Id = SqlServerClientJobItemToDeleteId,
                                                     PackageId = Constants.PackageId,
                                                     Package = "Unittest Package",
                                                     VersionId = Constants.VersionIdCurrent,
                                                     Version = "5.8", 
                                                     Tenant = "Unittest Tenant",
                                                     StartedAt = DateTime.Now,
                                                     IsContinuation = false,
                                                     JobType = JobType.Provision,
                                                     TargetType = JobTargetType.Client,
                                                     Target = "toDelete",
                                                     JobStatus = JobStatus.Done,
                                                     GlobalConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                     StationConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                     PluginConfigurationMigrationStatus = JobStepStatus.NotStarted
                                                 };

            // Client-targeted read fixture. The row it stores differs from the server fixture
            // below in TargetType and Target.
            SqlServerClientJobItemToRetrieve = new ProvisioningJobItem
                                                   {
                                                       Id = SqlServerClientJobItemToRetrieveId,
                                                       PackageId = Constants.PackageId,
                                                       Package = "Unittest Package",
                                                       VersionId = Constants.VersionIdCurrent,
                                                       Version = "5.8", 
                                                       Tenant = "Unittest Tenant",
                                                       StartedAt = DateTime.Now,
                                                       IsContinuation = false,
                                                       JobType = JobType.Provision,
                                                       TargetType = JobTargetType.Client,
                                                       Target = "clientToRetrieve",
                                                       JobStatus = JobStatus.Done,
                                                       GlobalConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                       StationConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                       PluginConfigurationMigrationStatus = JobStepStatus.NotStarted
                                                   };

            // Server-targeted read fixture with the same minimal shape as the others. It is saved
            // last in PrepareLocalProvisioningJobTable.
            SqlServerServerJobItemToRetrieve = new ProvisioningJobItem
                                                   {
                                                       Id = SqlServerServerJobItemToRetrieveId,
                                                       PackageId = Constants.PackageId,
                                                       Package = "Unittest Package", 
                                                       VersionId = Constants.VersionIdCurrent,
                                                       Version = "5.8", 
                                                       Tenant = "Unittest Tenant",
                                                       StartedAt = DateTime.Now,
                                                       IsContinuation = false,
                                                       JobType = JobType.Provision,
                                                       TargetType = JobTargetType.Server,
                                                       Target = "serverToRetrieve",
                                                       JobStatus = JobStatus.Done,
                                                       GlobalConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                       StationConfigurationMigrationStatus = JobStepStatus.NotStarted,
                                                       PluginConfigurationMigrationStatus = JobStepStatus.NotStarted
                                                   };
        }

        #endregion

        /********************************************************
         * Public aliases
         ********************************************************/

        #region Public aliases

        /// <summary>The <see cref="Database"/> to use for the CRUD tests.</summary>
        public string DatabaseCrudOperations
        {
            // Not cached: every read calls TestModuleBase.GetFullNameFor with the key
            // "CrudOperations". The constructor, PrepareLocalDatabase and the SqlScriptFile all
            // read it, so they share one name only while that call keeps returning the same value.
            get { return TestModuleBase.GetFullNameFor("CrudOperations"); }
        }

        #endregion

        /********************************************************
         * Public properties
         ********************************************************/

        #region Public properties
        
        /// <summary>Gets the <see cref="DatabaseDescriptor"/> for a database on the local SQL Server instance.</summary>
        public DatabaseDescriptor LocalDatabaseDescriptor { get; private set; }

        #endregion

        /********************************************************
         * Procedural methods
         ********************************************************/

        #region Procedural methods

        /// <summary>Prepares the test data.</summary>
        public override void Prepare()
        {
            // Runs first because both table steps below write through LocalDatabaseDescriptor,
            // which names this same database.
            PrepareLocalDatabase();
            // Configuration rows are reset before job rows. Each provider call's feedback goes to
            // TestHelper.ThrowOnError before the next call is made.
            PrepareLocalConfigurationTable();
            // Last step; it leaves four of the five job fixtures stored and the ToAdd id absent.
            PrepareLocalProvisioningJobTable();
        }

        /// <summary>Cleans up the test data.</summary>
        public override void Cleanup()
        {
        }

        /// <summary>Prepares a <see cref="Database"/> on a local SQL Server instance.</summary>
        private void PrepareLocalDatabase()
        {
            // The database name is passed twice: once as the target of PrepareDatabase, and once
            // to the SqlScriptFile that wraps the default schema definition script, run with the
            // SqlCommand engine.
            _localSqlServerHandler.PrepareDatabase(DatabaseCrudOperations, new SqlScriptFile(_localSqlServerTestArtefactModel.DefaultSchemaDefinitionScript, SqlScriptEngine.SqlCommand, DatabaseCrudOperations));
        }

        /// <summary>Prepares the <see cref="ConfigurationTable"/> on a local SQL Server instance.</summary>
        private void PrepareLocalConfigurationTable()
        {
            // A fresh provider is made in each preparation method. The only thing shared between
            // the configuration and job steps is LocalDatabaseDescriptor.
            var target = new SqlServerDataProvider(new SqlServerQueryHelper());
            // One out variable serves all calls and each call overwrites it, so it is checked
            // immediately after every call.
            string feedback;

            // All three Unittest keys are deleted first, so rows left by an earlier run do not
            // change the state saved below.
            var configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Unittest, Key = "itemtoadd" };
            target.DeleteConfigurationItem(LocalDatabaseDescriptor, configurationItem, out feedback);
            TestHelper.ThrowOnError(feedback);

            // itemtoupdate is deleted even though it is saved again below, so its value always
            // restarts as "initialvalue".
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Unittest, Key = "itemtoupdate" };
            target.DeleteConfigurationItem(LocalDatabaseDescriptor, configurationItem, out feedback);
            TestHelper.ThrowOnError(feedback);

            // After this delete, none of the three keys remain from earlier runs.
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Unittest, Key = "itemtodelete" };
            target.DeleteConfigurationItem(LocalDatabaseDescriptor, configurationItem, out feedback);
            TestHelper.ThrowOnError(feedback);

            // Only two keys are saved back: itemtoupdate with "initialvalue" and itemtodelete with
            // "value". itemtoadd stays absent.
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Unittest, Key = "itemtoupdate", Value = "initialvalue" };
            target.SaveConfigurationItem(LocalDatabaseDescriptor, configurationItem, out feedback);
            TestHelper.ThrowOnError(feedback);

            // Last configuration write; once its feedback passes, the table holds exactly the two
            // Unittest rows saved here among these keys.
            configurationItem = new ConfigurationItem { GroupKey = ConfigurationGroupKey.Unittest, Key = "itemtodelete", Value = "value" };
            target.SaveConfigurationItem(LocalDatabaseDescriptor, configurationItem, out feedback);
            TestHelper.ThrowOnError(feedback);
        }

        /// <summary>Prepares the <see cref="ProvisioningJobTable"/> on a local SQL Server instance.</summary>
        private void PrepareLocalProvisioningJobTable()
        {
            // Follows the same pattern as the configuration step: delete every fixture id, then
            // save the fixtures that tests expect to find.
            var target = new SqlServerDataProvider(new SqlServerQueryHelper());
            string feedback;

            // Deleting by id first means each later save starts from no row for that id, whatever
            // an earlier or interrupted run left behind.
            target.DeleteProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToAdd.Id, out feedback);
            TestHelper.ThrowOnError(feedback);

            // This delete comes before its save below, so the stored row always carries the
            // constructor values, including the distinct numbers 4 to 15.
            target.DeleteProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToUpdate.Id, out feedback);
            TestHelper.ThrowOnError(feedback);

            target.DeleteProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToDelete.Id, out feedback);
            TestHelper.ThrowOnError(feedback);

            // Both read fixtures are cleared, so the rows read back come from this run's saves.
            target.DeleteProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToRetrieve.Id, out feedback);
            TestHelper.ThrowOnError(feedback);

            target.DeleteProvisioningJobItem(LocalDatabaseDescriptor, SqlServerServerJobItemToRetrieve.Id, out feedback);
            TestHelper.ThrowOnError(feedback);

            // ToAdd is deliberately left out of the saves, so only four fixture rows are written.
            target.SaveProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToUpdate, out feedback);
            TestHelper.ThrowOnError(feedback);

            // Saves the delete fixture so its row exists when the tests run.
            target.SaveProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToDelete, out feedback);
            TestHelper.ThrowOnError(feedback);

            target.SaveProvisioningJobItem(LocalDatabaseDescriptor, SqlServerClientJobItemToRetrieve, out feedback);
            TestHelper.ThrowOnError(feedback);

            // Saves the server-targeted fixture, giving the table one Server row next to the
            // client rows.
            target.SaveProvisioningJobItem(LocalDatabaseDescriptor, SqlServerServerJobItemToRetrieve, out feedback);
            // If this check passes, every preparation step has reported no error through its
            // feedback.
            TestHelper.ThrowOnError(feedback);
        }

        #endregion
    }
}
