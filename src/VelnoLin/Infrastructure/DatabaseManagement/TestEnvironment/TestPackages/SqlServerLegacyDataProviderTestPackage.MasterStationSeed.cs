/*
 * Builds a legacy CRUD test database on the local SQL Server instance and seeds it with one master
 * station record. The constructor stores the model, creates a SqlServerHandler for it, and derives
 * the database's descriptor from the model with isFullName set to true. Prepare recreates the
 * database from the model's legacy schema script through the Sqlcmd engine, with no content
 * script. It then inserts the station through SqlServerLegacyDataProvider using that descriptor.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Infrastructure.Core.TestEnviroment;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;

using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    internal class SqlServerLegacyDataProviderTestPackage : TestPackageBase

    {

        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel;

        private readonly SqlServerHandler _localSqlServerHandler;



        public string DatabaseLegacyCrudOperations

        {

            // The name is computed by GetFullNameFor on each read. The constructor, the database
            // preparation, and the descriptor all read it, so they refer to the same database only
            // while that call returns the same value.
            get { return TestModuleBase.GetFullNameFor("LegacyCrudOperations"); }

        }



        public DatabaseDescriptor LocalDatabaseDescriptor { get; private set; }



        public SqlServerLegacyDataProviderTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel)

        {

            Assertion.NotNull(

                localSqlServerTestArtefactModel,

                () => localSqlServerTestArtefactModel);



            PackageName = "SqlServerLegacyDataProviderTestPackage";



            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;

            _localSqlServerHandler = new SqlServerHandler(_localSqlServerTestArtefactModel);



            // The descriptor is built once here and is later used by the station insert in
            // PrepareLocalDatabases.
            LocalDatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true, DatabaseLegacyCrudOperations);

        }



        public override void Prepare()

        {

            PrepareLocalDatabases();

        }



        public override void Cleanup()

        {

            // DO NOTHING

        }



        private void PrepareLocalDatabases()

        {

            _localSqlServerHandler.PrepareDatabase(

                DatabaseLegacyCrudOperations,

                new SqlScriptFile(

                    _localSqlServerTestArtefactModel.DefaultLegacySchemaDefinitionScript,

                    SqlScriptEngine.Sqlcmd,

                    DatabaseLegacyCrudOperations));



            var databaseProvider = new SqlServerLegacyDataProvider();



            // The insert runs after PrepareDatabase, so it targets the freshly recreated database
            // built from the legacy schema script.
            databaseProvider.InsertMasterStation(LocalDatabaseDescriptor, "UnittestMasterStation", @"\\UnittestMasterStation\PDATA", @"d:\PDATA");

        }

    }

}
