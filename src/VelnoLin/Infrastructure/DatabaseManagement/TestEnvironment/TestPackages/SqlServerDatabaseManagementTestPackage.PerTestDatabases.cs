using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>Test package providing data for <see cref="SqlServerDatabaseManagement"/>.</summary>
    internal class SqlServerDatabaseManagementTestPackage : TestPackageBase
    {
        #region Fields

        /// <summary>
        /// The file server models only supply backup and restore paths. The SQL Server models feed
        /// the handlers and the default user's password.
        /// </summary>
        private readonly FileServerTestArtefactModel _localFileServerTestArtefactModel;
        private readonly FileServerTestArtefactModel _remoteFileServerTestArtefactModel;
        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel;
        private readonly SqlServerTestArtefactModel _remoteSqlServerTestArtefactModel;
        private readonly SqlServerHandler _localSqlServerHandler;
        private readonly SqlServerHandler _remoteSqlServerHandler;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="SqlServerDatabaseManagementTestPackage"/> class.</summary>
        /// <param name="localFileServerTestArtefactModel">The <see cref="FileServerTestArtefactModel"/> containing the test data to prepare on the local file server.</param>
        /// <param name="remoteFileServerTestArtefactModel">The <see cref="FileServerTestArtefactModel"/> containing the test data to prepare on a remote file server.</param>
        /// <param name="localSqlServerTestArtefactModel">The <see cref="SqlServerTestArtefactModel"/> containing the test data to prepare on the local SqlServer instance.</param>
        /// <param name="remoteSqlServerTestArtefactModel">The <see cref="SqlServerTestArtefactModel"/> containing the test data to prepare on a remote SqlServer instance.</param>
        public SqlServerDatabaseManagementTestPackage(FileServerTestArtefactModel localFileServerTestArtefactModel, FileServerTestArtefactModel remoteFileServerTestArtefactModel, SqlServerTestArtefactModel localSqlServerTestArtefactModel, SqlServerTestArtefactModel remoteSqlServerTestArtefactModel)
        {
            // All four models are required. A null one fails here instead of partway through
            // Prepare, after some servers were already changed.
            Assertion.NotNull(localFileServerTestArtefactModel, () => localFileServerTestArtefactModel);
            Assertion.NotNull(remoteFileServerTestArtefactModel, () => remoteFileServerTestArtefactModel);
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);
            Assertion.NotNull(remoteSqlServerTestArtefactModel, () => remoteSqlServerTestArtefactModel);

            // PackageName must be set here, before any FullPath property is read, because those
            // properties pass it to GetFullPathFor.
            PackageName = "SqlServerDatabaseManagementTestPackage";

            _localFileServerTestArtefactModel = localFileServerTestArtefactModel;
            _remoteFileServerTestArtefactModel = remoteFileServerTestArtefactModel;
            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            _remoteSqlServerTestArtefactModel = remoteSqlServerTestArtefactModel;
            // One handler per instance, built once and reused by every Prepare step for that
            // server.
            _localSqlServerHandler = new SqlServerHandler(localSqlServerTestArtefactModel);
            _remoteSqlServerHandler = new SqlServerHandler(remoteSqlServerTestArtefactModel);
        }

        #endregion

        /********************************************************
         * Public aliases
         ********************************************************/

        #region Public aliases

        /// <summary>The <see cref="Login"/> to create.</summary>
        public string StandardLoginToCreate
        {
            // Every alias is read through TestModuleBase.GetFullNameFor, so tests and Prepare get
            // the same name for a key as long as both use these properties.
            get { return TestModuleBase.GetFullNameFor("StandardLoginToCreate"); }
        }

        /// <summary>The admin <see cref="Login"/> to create.</summary>
        public string AdminLoginToCreate
        {
            get { return TestModuleBase.GetFullNameFor("AdminLoginToCreate"); }
        }

        /// <summary>The <see cref="Login"/> to create a <see cref="User"/> for.</summary>
        public string LoginToCreateUserFor
        {
            get { return TestModuleBase.GetFullNameFor("LoginToCreateUserFor"); }
        }

        /// <summary>The <see cref="Database"/> to backup on a local SQL Server instance.</summary>
        public string DatabaseCanBackupLocalDatabase
        {
            // Backup, restore and file-descriptor databases come in local and remote pairs with
            // separate keys. The check, user and schema databases share one key and are prepared
            // on both servers.
            get { return TestModuleBase.GetFullNameFor("CanBackupLocalDatabase"); }
        }

        /// <summary>The existing <see cref="Database"/> to restore on a local SQL Server instance.</summary>
        public string DatabaseCanRestoreExistingLocalDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanRestoreExistingLocalDatabase"); }
        }

        /// <summary>The non-existing <see cref="Database"/> to restore on a local SQL Server instance.</summary>
        public string DatabaseCanRestoreNonExistingLocalDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanRestoreNonExistingLocalDatabase"); }
        }

        /// <summary>The <see cref="Database"/> to backup on a remote SQL Server instance.</summary>
        public string DatabaseCanBackupRemoteDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanBackupRemoteDatabase"); }
        }

        /// <summary>The existing <see cref="Database"/> to restore on a remote SQL Server instance.</summary>
        public string DatabaseCanRestoreExistingRemoteDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanRestoreExistingRemoteDatabase"); }
        }

        /// <summary>The non-existing <see cref="Database"/> to restore on a remote SQL Server instance.</summary>
        public string DatabaseCanRestoreNonExistingRemoteDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanRestoreNonExistingRemoteDatabase"); }
        }

        /// <summary>The <see cref="Database"/> to restore.</summary>
        public string DatabaseCanRestoreDatabase
        {
            // This database is not prepared by Prepare. Its name only feeds
            // DatabaseCanRestoreDatabaseBackupFileName.
            get { return TestModuleBase.GetFullNameFor("CanRestoreDatabase"); }
        }

        /// <summary>The existing <see cref="Database"/> to access the <see cref="DatabaseFileDescriptor"/> on a SQL Server instance.</summary>
        public string DatabaseCanGetDatabaseFileDescriptorOfExistingLocalDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanGetDatabaseFileDescriptorOfExistingLocalDatabase"); }
        }

        /// <summary>The non-existing <see cref="Database"/> to access the <see cref="DatabaseFileDescriptor"/> on a SQL Server instance.</summary>
        public string DatabaseCanGetDatabaseFileDescriptorOfNonExistingLocalDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanGetDatabaseFileDescriptorOfNonExistingLocalDatabase"); }
        }

        /// <summary>The existing <see cref="Database"/> to access the <see cref="DatabaseFileDescriptor"/> on a remote SQL Server instance.</summary>
        public string DatabaseCanGetDatabaseFileDescriptorOfExistingRemoteDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanGetDatabaseFileDescriptorOfExistingRemoteDatabase"); }
        }

        /// <summary>The non-existing <see cref="Database"/> to access the <see cref="DatabaseFileDescriptor"/> on a remote SQL Server instance.</summary>
        public string DatabaseCanGetDatabaseFileDescriptorOfNonExistingRemoteDatabase
        {
            get { return TestModuleBase.GetFullNameFor("CanGetDatabaseFileDescriptorOfNonExistingRemoteDatabase"); }
        }

        /// <summary>The <see cref="Database"/> to check.</summary>
        public string DatabaseCanCheckWhetherDatabaseExists
        {
            get { return TestModuleBase.GetFullNameFor("CanCheckWhetherDatabaseExists"); }
        }

        /// <summary>The <see cref="Database"/> to create <see cref="User"/> for.</summary>
        public string DatabaseCanCreateDatabaseUser
        {
            get { return TestModuleBase.GetFullNameFor("CanCreateDatabaseUser"); }
        }

        /// <summary>The <see cref="Database"/> to populate with the legacy schema.</summary>
        public string DatabaseCanPopulateLegacyDatabaseSchema
        {
            get { return TestModuleBase.GetFullNameFor("CanPopulateLegacyDatabaseSchema"); }
        }

        /// <summary>The <see cref="Database"/> to populate with the schema.</summary>
        public string DatabaseCanPopulateDatabaseSchema
        {
            get { return TestModuleBase.GetFullNameFor("CanPopulateDatabaseSchema"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Backup for a local database.</summary>
        public string CanBackupLocalDatabaseFullPath
        {
            // Local paths come from the local file server model and remote paths from the remote
            // one. Swapping them would point a test at the other machine's folder.
            get { return _localFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanBackupLocalDatabase"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Backup for a remote database.</summary>
        public string CanBackupRemoteDatabaseFullPath
        {
            get { return _remoteFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanBackupRemoteDatabase"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Restore for an existing local database.</summary>
        public string CanRestoreExistingLocalDatabaseFullPath
        {
            get { return _localFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanRestoreExistingLocalDatabase"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Restore for an non-existing local database.</summary>
        public string CanRestoreNonExistingLocalDatabaseFullPath
        {
            get { return _localFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanRestoreNonExistingLocalDatabaseFullPath"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Restore for an existing remote database.</summary>
        public string CanRestoreExistingRemoteDatabaseFullPath
        {
            get { return _remoteFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanRestoreExistingRemoteDatabase"); }
        }

        /// <summary>The entire path and filename of the expected outcome of Restore for an non-existing remote database.</summary>
        public string CanRestoreNonExistingRemoteDatabaseFullPath
        {
            get { return _remoteFileServerTestArtefactModel.GetFullPathFor(PackageName, "CanRestoreNonExistingRemoteDatabase"); }
        }

        /// <summary>
        /// Only an extension is appended and no folder is added. Example: if
        /// DatabaseCanRestoreDatabase reads "X", this returns "X.bak".
        /// </summary>
        public string DatabaseCanRestoreDatabaseBackupFileName
        {
            get { return DatabaseCanRestoreDatabase + ".bak"; }
        }

        #endregion

        /********************************************************
         * Procedural methods
         ********************************************************/

        #region Procedural methods

        /// <summary>Prepares the test data.</summary>
        public override void Prepare()
        {
            // Logins first, then databases, then folders, each step on the local server before the
            // remote one. Prepare stops at the first step that throws, leaving later steps undone.
            PrepareLocalLogins();
            PrepareRemoteLogins();
            PrepareLocalDatabases();
            PrepareRemoteDatabases();
            PrepareLocalIo();
            PrepareRemoteIo();
        }

        /// <summary>Cleans up the test data.</summary>
        public override void Cleanup()
        {
        }

        /// <summary>Prepare the local logins.</summary>
        private void PrepareLocalLogins()
        {
            // Logins the tests create are deleted first, so creation starts from their absence on
            // every run.
            _localSqlServerHandler.DeleteLogin(StandardLoginToCreate);
            _localSqlServerHandler.DeleteLogin(AdminLoginToCreate);
            // The login a user is created for must exist beforehand. It takes the default user's
            // password from the same server's model.
            _localSqlServerHandler.PrepareStandardLogin(LoginToCreateUserFor, _localSqlServerTestArtefactModel.DefaultUser.Password);
        }

        /// <summary>Prepare the remote logins.</summary>
        private void PrepareRemoteLogins()
        {
            _remoteSqlServerHandler.DeleteLogin(StandardLoginToCreate);
            _remoteSqlServerHandler.DeleteLogin(AdminLoginToCreate);
            _remoteSqlServerHandler.PrepareStandardLogin(LoginToCreateUserFor, _remoteSqlServerTestArtefactModel.DefaultUser.Password);
        }

        /// <summary>Prepare the local databases.</summary>
        private void PrepareLocalDatabases()
        {
            // Passing null means no schema script is run, so these databases are created without a
            // schema. Only names the tests expect to find are prepared.
            _localSqlServerHandler.PrepareDatabase(DatabaseCanBackupLocalDatabase, null);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanRestoreExistingLocalDatabase, null);
            // "NonExisting" databases are deleted instead of prepared, so restore and
            // file-descriptor tests see them absent.
            _localSqlServerHandler.DeleteDatabase(DatabaseCanRestoreNonExistingLocalDatabase);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanCheckWhetherDatabaseExists, null);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanCreateDatabaseUser, null);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanPopulateDatabaseSchema, null);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanPopulateLegacyDatabaseSchema, null);
            _localSqlServerHandler.PrepareDatabase(DatabaseCanGetDatabaseFileDescriptorOfExistingLocalDatabase, null);
            // Deleted for the same reason as the restore target above: the test needs a database
            // that does not exist.
            _localSqlServerHandler.DeleteDatabase(DatabaseCanGetDatabaseFileDescriptorOfNonExistingLocalDatabase);
        }

        /// <summary>Prepare the remote databases.</summary>
        private void PrepareRemoteDatabases()
        {
            // Same layout as the local set. Shared names are prepared on each server by its own
            // handler, independently.
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanBackupRemoteDatabase, null);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanRestoreExistingRemoteDatabase, null);
            _remoteSqlServerHandler.DeleteDatabase(DatabaseCanRestoreNonExistingRemoteDatabase);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanCheckWhetherDatabaseExists, null);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanCreateDatabaseUser, null);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanPopulateDatabaseSchema, null);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanPopulateLegacyDatabaseSchema, null);
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanGetDatabaseFileDescriptorOfExistingRemoteDatabase, null);
            // The remote "NonExisting" file-descriptor database is removed so the test sees it
            // absent.
            _remoteSqlServerHandler.DeleteDatabase(DatabaseCanGetDatabaseFileDescriptorOfNonExistingRemoteDatabase);
        }

        /// <summary>Prepare local data and files.</summary>
        private void PrepareLocalIo()
        {
            string feedback;
            // The local path is wrapped in LocalPathName and created with ReliableCreate. The
            // remote path is passed as a plain string to CreateFolder.
            FolderHandler.ReliableCreate(new LocalPathName(CanBackupLocalDatabaseFullPath, true), out feedback);
            // The feedback from the folder call goes to ThrowOnError, so a failed create stops
            // Prepare instead of surfacing later in a backup test.
            TestHelper.ThrowOnError(feedback);
        }
        

        /// <summary>Prepare remote data and files.</summary>
        private void PrepareRemoteIo()
        {
            string feedback;
            // Only the backup folder is created. Restore paths are not prepared here.
            FolderHandler.CreateFolder(CanBackupRemoteDatabaseFullPath, out feedback);
            TestHelper.ThrowOnError(feedback);
        }

        #endregion
    }
}
