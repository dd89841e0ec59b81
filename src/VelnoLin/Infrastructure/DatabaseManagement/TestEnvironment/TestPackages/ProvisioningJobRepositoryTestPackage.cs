/*
 * Prepares the local SQL Server databases used by the ProvisioningJobRepository tests, and loads
 * one client job item from SQL Server and one from the compact database. The constructor checks
 * both models for null, keeps them, and builds descriptors for three Sidexis databases (50, 51,
 * 52). Prepare first creates and seeds those databases. It then calls
 * ProvisioningJobRepository.LoadClientItem against each model's default descriptor and stores the
 * results in public fields. Cleanup does nothing, so the databases stay in place after the run.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;
using System;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// Sets up all Sql Server, Sql Express and Compact specific test data needed to execute the ProvisioningJobRepository unittests.
    /// </summary>
    internal class ProvisioningJobRepositoryTestPackage : TestPackageBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localSqlServerTestArtefactModel">The local sql server test artefact model.</param>
        /// <param name="compactTestArtefactModel">The compact test artefact mode.</param>
        public ProvisioningJobRepositoryTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel, CompactTestArtefactModel compactTestArtefactModel)
        {
            // Both models are checked before any field is set, so a null model stops construction
            // here.
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);
            Assertion.NotNull(compactTestArtefactModel, () => compactTestArtefactModel);

            PackageName = nameof(ProvisioningJobRepositoryTestPackage);
            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            _compactTestArtefactModel = compactTestArtefactModel;

            // The handler is bound to the local model only; every database this package prepares
            // lives on that server.
            _localSqlServerHandler = new SqlServerHandler(_localSqlServerTestArtefactModel);

            // Descriptors for the three versioned Sidexis databases. Prepare itself loads from
            // DefaultDatabaseDescriptor rather than from these, so they are there for users of the
            // package.
            LocalSqlServer50DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "50");
            LocalSqlServer51DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "51");
            LocalSqlServer52DatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "Sidexis", "52");
        }

        #endregion Constructors

        #region Fields

        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel;
        private readonly CompactTestArtefactModel _compactTestArtefactModel;
        private readonly SqlServerHandler _localSqlServerHandler;

        #endregion Fields

        #region Properties

        public DatabaseDescriptor LocalSqlServer50DatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalSqlServer51DatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalSqlServer52DatabaseDescriptor { get; private set; }

        /// <summary>
        /// Public fields that stay null until Prepare has run.
        /// </summary>
        public ProvisioningJobItem
            SqlServerClientJobItemToUpdate,
            CompactClientJobItemToUpdate;

        #endregion Properties

        #region Methods

        public override void Prepare()
        {
            // The databases are prepared before either load.
            PrepareLocalDatabases();

            var repository = new ProvisioningJobRepository();
            // The SQL Server lookup uses this machine's name, while the compact lookup below uses
            // localhost. The Guids come from Constants. TestHelper is written out in full because
            // its namespace is not among this file's usings.
            SqlServerClientJobItemToUpdate = repository.LoadClientItem(_localSqlServerTestArtefactModel.DefaultDatabaseDescriptor, Constants.PackageId, Constants.VersionIdCurrent, 0, Environment.MachineName, out string errorMessage);
            VelnoLin.Infrastructure.Core.TestEnviroment.Helper.TestHelper.ThrowOnError(errorMessage);

            CompactClientJobItemToUpdate = repository.LoadClientItem(_compactTestArtefactModel.DefaultDatabaseDescriptor, Constants.PackageId, Constants.VersionIdCurrent, 0, "localhost", out errorMessage);
            VelnoLin.Infrastructure.Core.TestEnviroment.Helper.TestHelper.ThrowOnError(errorMessage);
        }

        /// <summary>
        /// Nothing is removed; the databases and loaded items stay as Prepare left them.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Creates each local source Sql Database and seeds it with test data in case it did not yet exist.
        /// </summary>
        private void PrepareLocalDatabases()
        {
            // Each database gets two scripts, both aimed at the same database name: a plain SQL
            // update script and a population script run with the Pwsh engine. The 51 and 52 calls
            // follow the same pattern with their own script files.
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
