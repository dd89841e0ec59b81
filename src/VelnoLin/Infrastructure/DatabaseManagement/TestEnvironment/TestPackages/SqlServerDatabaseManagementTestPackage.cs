/*
 * Sets up file shares, Windows credentials and versioned Sidexis databases for the SQL Server
 * database management tests, and offers a check on whether a database's configured file share can
 * be written. The constructor checks four models, one local and one remote each for the file
 * server and SQL Server. It builds a handler per model and derives descriptors for three local
 * versioned databases and for both master databases. Prepare sets up the local shares and
 * credentials, then the remote ones, then the local databases. Cleanup runs the same three steps
 * in the same order.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Core;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// This package configures all needed specific state for the SqlServerDatabaseManagement tests.
    /// </summary>
    internal class SqlServerDatabaseManagementTestPackage : TestPackageBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localFileServerModel">The model of the local fileserver artefact.</param>
        /// <param name="remoteFileServerModel">The model of the remote fileserver artefact.</param>
        /// <param name="localSqlServerTestArtefactModel">The local sql server test artefact model.</param>
        /// <param name="remoteSqlServerTestArtefactModel">The remote sql server test artefact model.</param>
        public SqlServerDatabaseManagementTestPackage(
            FileServerTestArtefactModel localFileServerModel,
            FileServerTestArtefactModel remoteFileServerModel,
            SqlServerTestArtefactModel localSqlServerTestArtefactModel,
            SqlServerTestArtefactModel remoteSqlServerTestArtefactModel
            )
        {
            // All four models are checked before any is stored, so a null model stops construction
            // with nothing half assigned.
            Assertion.NotNull(localFileServerModel, () => localFileServerModel);
            Assertion.NotNull(remoteFileServerModel, () => remoteFileServerModel);
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);
            Assertion.NotNull(remoteSqlServerTestArtefactModel, () => remoteSqlServerTestArtefactModel);

            PackageName = GetType().Name;

            _localFileServerModel = localFileServerModel;
            _remoteFileServerModel = remoteFileServerModel;
            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            _remoteSqlServerTestArtefactModel = remoteSqlServerTestArtefactModel;

            // The file server handlers come from FileServerHandler.Create, while the SQL handlers
            // are built with new. Later code reads RemoteFileServerModel and LocalFileServerModel
            // back from these handlers.
            _fileServerHandler = FileServerHandler.Create(_localFileServerModel);
            _remoteFileServerHandler = FileServerHandler.Create(_remoteFileServerModel);
            _localSqlServerHandler = new SqlServerHandler(localSqlServerTestArtefactModel);
            _remoteSqlServerHandler = new SqlServerHandler(remoteSqlServerTestArtefactModel);


            // The versioned descriptors come from the local server only; the remote server
            // contributes just its master descriptor.
            LocalSqlServer50DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "50");
            LocalSqlServer51DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "51");
            LocalSqlServer52DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "52");
            LocalSqlServerMasterDatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);
            RemoteSqlServerMasterDatabaseDescriptor = _remoteSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Paired declarations hold one local and one remote of each model and handler;
        /// _fileServerHandler is the local file server handler.
        /// </summary>
        private readonly FileServerTestArtefactModel _localFileServerModel, _remoteFileServerModel;
        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel, _remoteSqlServerTestArtefactModel;
        private readonly FileServerHandler _fileServerHandler, _remoteFileServerHandler;
        private readonly SqlServerHandler _localSqlServerHandler, _remoteSqlServerHandler;

        #endregion Fields

        #region Properties

        public DatabaseDescriptor LocalSqlServer50DatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalSqlServer51DatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalSqlServer52DatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalSqlServerMasterDatabaseDescriptor { get; private set; }
        public DatabaseDescriptor RemoteSqlServerMasterDatabaseDescriptor { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Tells you if the specified file share at least be accessible for writing the config file or not.
        /// If not, the configuration would fail.
        /// </summary>
        /// <param name="databaseDescriptor">The source database server descriptor.</param>
        /// <param name="databaseName">The database with that share configuration.</param>
        /// <param name="databaseVersionNumber">The database version number of that share configuration.</param>
        /// <returns>true if one of the share status is undetermined or directory access is not possible, else false.</returns>
        public bool IsAccessForbidden(DatabaseDescriptor databaseDescriptor, string databaseName, string databaseVersionNumber)
        {
            // Reads the share path stored for the given database through
            // StationConfigurationManager. If no path can be read, access counts as forbidden
            // without touching the disk.
            var manager = new StationConfigurationManager(databaseDescriptor, databaseName, databaseVersionNumber);
            if (!manager.TryGetDatabaseFileSharePath(out string path))
            {
                return true;
            }

            // The folder is created, or left as it is if it already exists, before the write
            // probe. An exception from this call is outside the try block and reaches the caller
            // instead of turning into true.
            Directory.CreateDirectory(path);
            try
            {
                // Writes an empty file under a fresh Guid name, so it cannot collide with an
                // existing file. The using block closes it at once, and the file remains in the
                // folder afterwards.
                using (File.Create(Path.Combine(path, Guid.NewGuid().ToString())))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure to create the file, whatever its type, reports access as forbidden.
                return true;
            }
        }

        /// <summary>
        /// Shares and credentials come before databases, and local before remote.
        /// </summary>
        public override void Prepare()
        {
            PrepareLocalFileSharesAndLogins();
            PrepareRemoteFileSharesAndLogins();
            PrepareLocalDatabases();
        }

        /// <summary>
        /// Calls the same three steps as Prepare, in the same order.
        /// </summary>
        public override void Cleanup()
        {
            PrepareLocalFileSharesAndLogins();
            PrepareRemoteFileSharesAndLogins();
            PrepareLocalDatabases();
        }

        /// <summary>
        /// Creates each local source fileshare.
        /// </summary>
        private void PrepareLocalFileSharesAndLogins()
        {
            // Seven share models on the local file server. Three carry the fixed value
            // Sidexis50DataFiles, and four carry a SQL user name and password joined by a '|' as
            // their second argument, two for each SQL account.
            var expectedLocalFileShares = new[]
            {
                new FileShareTestModel(_localFileServerModel, "Sidexis50DataFiles", "sharetests"),
                new FileShareTestModel(_localFileServerModel, "Sidexis50DataFiles", "toUpdate"),
                new FileShareTestModel(_localFileServerModel, "Sidexis50DataFiles", "toDelete"),
                //Local (Source) SQL admin user logins.
                new FileShareTestModel(_localFileServerModel, $"{_localSqlServerTestArtefactModel.DatabaseAdministratorUserName}|{_localSqlServerTestArtefactModel.DatabaseAdministratorUserPassword}", "OwnerUpdate"),
                new FileShareTestModel(_localFileServerModel, $"{_localSqlServerTestArtefactModel.DatabaseAdministratorUserName}|{_localSqlServerTestArtefactModel.DatabaseAdministratorUserPassword}", "OwnerDelete"),
                //Local SQL standard user login.
                new FileShareTestModel(_localFileServerModel, $"{_localSqlServerTestArtefactModel.DatabaseStandardUserName}|{_localSqlServerTestArtefactModel.DatabaseStandardUserPassword}", "StandardUserUpdate"),
                new FileShareTestModel(_localFileServerModel, $"{_localSqlServerTestArtefactModel.DatabaseStandardUserName}|{_localSqlServerTestArtefactModel.DatabaseStandardUserPassword}", "StandardUserDelete"),
            };

            // Twelve credential models, all run by the local handler. The first four and the last
            // two target the remote file server model, and the middle six target the local one.
            // Every Windows account name is prefixed with this machine's name. The Package 2 and
            // Package 3 pairs are identical.
            var expectedLocalWindowsCredentials = new[]
            {
                //Remote (Destination) SQL admin user logins.
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, _remoteSqlServerTestArtefactModel.DatabaseAdministratorUserName, _remoteSqlServerTestArtefactModel.DatabaseAdministratorUserPassword),
                //Remote SQL standard user login.
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, _remoteSqlServerTestArtefactModel.DatabaseStandardUserName, _remoteSqlServerTestArtefactModel.DatabaseStandardUserPassword),

                //Remote Windows credentials.
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, $@"{Environment.MachineName}\administrator", "P@ssw0rd5!!!"), //Package 1
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, $@"{Environment.MachineName}\standarduser", "P@ssw0rd5!"), //Package 1

                //Local SQL Server configs:
                //Package 1
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\administrator", "P@ssw0rd1!"), //admin user
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\standarduser", "P@ssw0rd2!"), //standard user
                //Package 2
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\administrator", "P@ssw0rd3!"), //admin user
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\standarduser", "P@ssw0rd4!"), //standard user
                //Package 3
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\administrator", "P@ssw0rd3!"), //admin user
                new WindowsCredentialTestModel(_fileServerHandler.LocalFileServerModel, $@"{Environment.MachineName}\standarduser", "P@ssw0rd4!"), //standard user

                //Remote SQL Server configs:
                //Package 1
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, $@"{Environment.MachineName}\administrator", "P@ssw0rd5!"), //admin user
                new WindowsCredentialTestModel(_remoteFileServerHandler.RemoteFileServerModel, $@"{Environment.MachineName}\standarduser", "P@ssw0rd6!"), //standard user
            };

            // Shares are handled before credentials. Each list goes to ExecuteIdempotent together
            // with the handler method to apply.
            _fileServerHandler.ExecuteIdempotent(expectedLocalFileShares, _fileServerHandler.ExecuteCleanPrepareFileShares);
            _fileServerHandler.ExecuteIdempotent(expectedLocalWindowsCredentials, _fileServerHandler.ExecuteCleanPrepareWindowsCredentials);
        }

        /// <summary>
        /// Creates each remote destination fileshare and/or file logins.
        /// </summary>
        private void PrepareRemoteFileSharesAndLogins()
        {
            // A single share model on the remote file server.
            var expectedRemoteFileShares = new[]
            {
                new FileShareTestModel(_remoteFileServerHandler.RemoteFileServerModel, "Sidexis50DataFiles", "updateClient"),
            };

            // The same share list is passed to both the share step and the credential step.
            _remoteFileServerHandler.ExecuteIdempotent(expectedRemoteFileShares, _remoteFileServerHandler.ExecuteCleanPrepareFileShares);
            _remoteFileServerHandler.ExecuteIdempotent(expectedRemoteFileShares, _remoteFileServerHandler.ExecuteCleanPrepareWindowsCredentials);
        }

        /// <summary>
        /// Creates each local source Sql Database and seeds it with test data in case it did not yet exist.
        /// </summary>
        private void PrepareLocalDatabases()
        {
            // The same three databases and scripts as in ProvisioningJobRepositoryTestPackage.
            // Both packages point their handler at the local SQL Server model, so they work on the
            // same databases when given the same model.
            _localSqlServerHandler.PrepareDatabase(TestModuleBase.GetFullNameFor("Sidexis", "50"),
                                                  new SqlScriptFile("Update_0_5.0.sql", SqlScriptEngine.Sql, TestModuleBase.GetFullNameFor("Sidexis", "50")),
                                                  new SqlScriptFile("PopulateTableProvisioningJob50.sql", SqlScriptEngine.Pwsh, TestModuleBase.GetFullNameFor("Sidexis", "50")));

            _localSqlServerHandler.PrepareDatabase(TestModuleBase.GetFullNameFor("Sidexis", "51"),
                                                  new SqlScriptFile("Update_0_5.1.sql", SqlScriptEngine.Sql, TestModuleBase.GetFullNameFor("Sidexis", "51")),
                                                  new SqlScriptFile("PopulateTableProvisioningJob51.sql", SqlScriptEngine.Pwsh, TestModuleBase.GetFullNameFor("Sidexis", "51")));

            _localSqlServerHandler.PrepareDatabase(TestModuleBase.GetFullNameFor("Sidexis", "52"),
                                                   new SqlScriptFile("Update_0_5.2.sql", SqlScriptEngine.Sql, TestModuleBase.GetFullNameFor("Sidexis", "52")),
                                                   new SqlScriptFile("PopulateTableProvisioningJob52.sql", SqlScriptEngine.Pwsh, TestModuleBase.GetFullNameFor("Sidexis", "52")));
        }

        #endregion Methods
    }
}
