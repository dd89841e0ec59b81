using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>Test package providing data for <see cref="SqlServerLegacyWorker"/>.</summary>
    internal class SqlServerLegacyDatabaseManagementTestPackage : TestPackageBase
    {
        #region Fields

        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel;
        private readonly SqlServerTestArtefactModel _remoteSqlServerTestArtefactModel;
        private readonly SqlServerHandler _localSqlServerHandler;
        private readonly SqlServerHandler _remoteSqlServerHandler;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="SqlServerLegacyDatabaseManagementTestPackage"/> class.</summary>
        /// <param name="localSqlServerTestArtefactModel">The <see cref="SqlServerTestArtefactModel"/> containing the test data to prepare on the local SqlServer instance.</param>
        /// <param name="remoteSqlServerTestArtefactModel">The <see cref="SqlServerTestArtefactModel"/> containing the test data to prepare on a remote SqlServer instance.</param>
        public SqlServerLegacyDatabaseManagementTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel, SqlServerTestArtefactModel remoteSqlServerTestArtefactModel)
        {
            // Both models are required. A null one fails before either handler is built.
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);
            Assertion.NotNull(remoteSqlServerTestArtefactModel, () => remoteSqlServerTestArtefactModel);

            // Set in the constructor, like in the other packages, so it is in place before Prepare
            // runs.
            PackageName = "SqlServerLegacyDatabaseManagementTestPackage";

            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            _remoteSqlServerTestArtefactModel = remoteSqlServerTestArtefactModel;
            // One handler per server, each built from its own model.
            _localSqlServerHandler = new SqlServerHandler(_localSqlServerTestArtefactModel);
            _remoteSqlServerHandler = new SqlServerHandler(_remoteSqlServerTestArtefactModel);
        }

        #endregion

        /********************************************************
         * Public aliases
         ********************************************************/

        #region Public aliases

        /// <summary>The <see cref="Database"/> to repair <see cref="User"/>s for.</summary>
        public string DatabaseCanRepairUsers
        {
            // The same name is prepared on both servers.
            get { return TestModuleBase.GetFullNameFor("CanRepairUsers"); }
        }

        #endregion

        /********************************************************
         * Procedural methods
         ********************************************************/

        #region Procedural methods

        /// <summary>Prepares the test data.</summary>
        public override void Prepare()
        {
            // Local first, then remote. A failure on the local server stops Prepare before the
            // remote server is touched.
            PrepareLocalDatabases();
            PrepareRemoteDatabases();
        }

        /// <summary>Cleans up the test data.</summary>
        public override void Cleanup()
        {
        }

        /// <summary>Prepares <see cref="Database"/>s on a local SQL Server instance.</summary>
        private void PrepareLocalDatabases()
        {
            // Built with the legacy schema script, not the default one used for the CRUD database.
            _localSqlServerHandler.PrepareDatabase(DatabaseCanRepairUsers, new SqlScriptFile(_localSqlServerTestArtefactModel.DefaultLegacySchemaDefinitionScript, SqlScriptEngine.SqlCommand, DatabaseCanRepairUsers));
        }

        /// <summary>Prepares <see cref="Database"/>s on a remote SQL Server instance.</summary>
        private void PrepareRemoteDatabases()
        {
            // The script comes from the remote model, so each server gets its own model's legacy
            // script.
            _remoteSqlServerHandler.PrepareDatabase(DatabaseCanRepairUsers, new SqlScriptFile(_remoteSqlServerTestArtefactModel.DefaultLegacySchemaDefinitionScript, SqlScriptEngine.SqlCommand, DatabaseCanRepairUsers));
        }

        #endregion
    }
}
