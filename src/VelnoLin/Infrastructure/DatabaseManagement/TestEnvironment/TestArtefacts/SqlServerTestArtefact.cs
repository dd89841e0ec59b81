/*
 * Prepares a local and a remote SQL Server 2016 instance for tests, each through its own model and
 * SqlServerHandler built in the constructor. Prepare runs in a fixed order: logins on both
 * instances first, then databases. This order ensures the default login exists when each
 * PrepareDatabase call adds a database user for it. On each instance, the admin login is created
 * through the seed master descriptor and the standard login through the master descriptor.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefacts

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    internal class SqlServerTestArtefact : TestArtefactBase

    {

        private readonly SqlServerHandler _localSqlServerHandler;

        private readonly SqlServerHandler _remoteSqlServerHandler;



        public SqlServerTestArtefactModel LocalSqlServerTestArtefactModel { get; private set; }

        public SqlServerTestArtefactModel RemoteSqlServerTestArtefactModel { get; private set; }



        public SqlServerTestArtefact()

        {

            // The two models differ only in their Location argument, which selects the local or
            // the remote server settings.
            LocalSqlServerTestArtefactModel = SqlServerTestArtefactModelBase.CreateDefault<SqlServerTestArtefactModel>(DatabaseSystem.SqlServer, DatabaseSystemVersion.Version2016, Location.Local);

            RemoteSqlServerTestArtefactModel = SqlServerTestArtefactModelBase.CreateDefault<SqlServerTestArtefactModel>(DatabaseSystem.SqlServer, DatabaseSystemVersion.Version2016, Location.Remote);



            _localSqlServerHandler = new SqlServerHandler(LocalSqlServerTestArtefactModel);

            _remoteSqlServerHandler = new SqlServerHandler(RemoteSqlServerTestArtefactModel);

        }



        public override void Prepare()

        {

            PrepareLocalLogins();

            PrepareRemoteLogins();



            PrepareLocalDatabases();

            PrepareRemoteDatabases();

        }



        /// <summary>
        /// Nothing is removed here. The next Prepare drops and recreates each default database
        /// itself through PrepareDatabase.
        /// </summary>
        public override void Cleanup()

        {

            // DO NOTHING

        }



        private void PrepareLocalLogins()

        {

            // Passing true sends the admin login through the seed master descriptor. The standard
            // login uses the default false and goes through the master descriptor.
            _localSqlServerHandler.PrepareAdminLogin(true);

            _localSqlServerHandler.PrepareStandardLogin();

        }



        private void PrepareRemoteLogins()

        {

            _remoteSqlServerHandler.PrepareAdminLogin(true);

            _remoteSqlServerHandler.PrepareStandardLogin();

        }



        private void PrepareLocalDatabases()

        {

            // The schema script goes through the Sqlcmd engine. The content script goes through
            // the Ado engine, where the runner replaces placeholders such as #DATABASE# with this
            // database name before execution.
            _localSqlServerHandler.PrepareDatabase(

                LocalSqlServerTestArtefactModel.DefaultDatabaseName,

                new SqlScriptFile(

                    LocalSqlServerTestArtefactModel.DefaultSchemaDefinitionScript,

                    SqlScriptEngine.Sqlcmd,

                    LocalSqlServerTestArtefactModel.DefaultDatabaseName),

                new SqlScriptFile(

                    "PopulateTableProvisioningJobCurrent.sql",

                    SqlScriptEngine.Ado,

                    LocalSqlServerTestArtefactModel.DefaultDatabaseName));

        }



        private void PrepareRemoteDatabases()

        {

            // This mirrors the local preparation on the remote handler, and PrepareDatabase
            // receives the remote model's default database name.
            _remoteSqlServerHandler.PrepareDatabase(

                RemoteSqlServerTestArtefactModel.DefaultDatabaseName,

                new SqlScriptFile(

                    RemoteSqlServerTestArtefactModel.DefaultSchemaDefinitionScript,

                    SqlScriptEngine.Sqlcmd,

                    LocalSqlServerTestArtefactModel.DefaultDatabaseName),

                new SqlScriptFile(

                    "PopulateTableProvisioningJobCurrent.sql",

                    SqlScriptEngine.Ado,

                    RemoteSqlServerTestArtefactModel.DefaultDatabaseName));

        }

    }

}
