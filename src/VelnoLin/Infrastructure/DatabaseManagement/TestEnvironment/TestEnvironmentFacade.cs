/*
 * Builds the whole test environment in one object. It holds three artefacts (SQL Server, compact,
 * file server) and six test packages, and each package is handed models read from those artefacts.
 * Create is the only way in, since the constructor is private, and it runs Initialize before
 * returning, so every property is filled by the time a caller sees the instance. Prepare and
 * Cleanup act on the three artefacts only; the packages' own Prepare and Cleanup are not called
 * from here.
 */
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefacts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefacts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment
{
    /// <summary>
    /// Collects all <see cref="TestModules"/>, <see cref="TestArtefacts"/> and <see cref="TestPackages"/>
    /// to one access family and controls the setup process flow.
    /// </summary>
    internal class TestEnvironmentFacade : TestEnvironmentFacadeBase
    {
        /// <summary>
        /// Private so that no instance can skip Initialize; callers go through Create.
        /// </summary>
        private TestEnvironmentFacade() { }

        /// <summary>
        /// Creates <see cref="TestEnvironmentFacade"/> and makes all relevant data accessible.
        /// </summary>
        /// <returns>Instance of <see cref="TestEnvironmentFacade"/>.</returns>
        public static TestEnvironmentFacade Create()
        {
            var testEnvironmentFacade = new TestEnvironmentFacade();
            // Without this call, every artefact and package property would stay null.
            testEnvironmentFacade.Initialize();

            return testEnvironmentFacade;
        }

        #region Properties
        //TestArtefacts
        //---Singletons per Type
        public SqlServerTestArtefact SqlServerTestArtefact { get; private set; }
        public CompactTestArtefact CompactTestArtefact { get; private set; }
        public FileServerTestArtefact FileServerTestArtefact { get; private set; }

        //TestPackages
        public CompactDataProviderTestPackage CompactDataProviderTestPackage { get; private set; }
        public ProvisioningJobRepositoryTestPackage ProvisioningJobRepositoryTestPackage { get; private set; }
        public SqlServerDatabaseManagementTestPackage SqlServerDatabaseManagementTestPackage { get; private set; }
        public SqlServerDataProviderTestPackage SqlServerDataProviderTestPackage { get; private set; }
        public SqlServerLegacyDatabaseManagementTestPackage SqlServerLegacyDatabaseManagementTestPackage { get; private set; }
        public SqlServerLegacyDataProviderTestPackage SqlServerLegacyDataProviderTestPackage { get; private set; }

        #endregion Properties

        #region  Initialization

        /// <summary>
        /// Artefacts must be built before the packages, because the package constructors read
        /// models from them and assert those models are not null.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs before any artefact or package here is created.
            base.Initialize();

            //TestArtefacts
            //---Singletons per Type
            SqlServerTestArtefact = new SqlServerTestArtefact();
            CompactTestArtefact = new CompactTestArtefact();
            FileServerTestArtefact = new FileServerTestArtefact();

            //TestPackages
            CompactDataProviderTestPackage = new CompactDataProviderTestPackage();
            // The repository package and the SQL Server packages all read
            // LocalSqlServerTestArtefactModel from the same SqlServerTestArtefact, so they
            // describe one local server.
            ProvisioningJobRepositoryTestPackage = new ProvisioningJobRepositoryTestPackage(SqlServerTestArtefact.LocalSqlServerTestArtefactModel, CompactTestArtefact.CompactTestArtefactModel);
            SqlServerDatabaseManagementTestPackage = new SqlServerDatabaseManagementTestPackage(FileServerTestArtefact.LocalFileServerModel, FileServerTestArtefact.RemoteFileServerModel, SqlServerTestArtefact.LocalSqlServerTestArtefactModel, SqlServerTestArtefact.RemoteSqlServerTestArtefactModel);
            SqlServerDataProviderTestPackage = new SqlServerDataProviderTestPackage(SqlServerTestArtefact.LocalSqlServerTestArtefactModel);
            SqlServerLegacyDatabaseManagementTestPackage = new SqlServerLegacyDatabaseManagementTestPackage(SqlServerTestArtefact.LocalSqlServerTestArtefactModel, SqlServerTestArtefact.RemoteSqlServerTestArtefactModel);
            SqlServerLegacyDataProviderTestPackage = new SqlServerLegacyDataProviderTestPackage(SqlServerTestArtefact.LocalSqlServerTestArtefactModel);
        }

        #endregion Initialization

        /// <summary>
        /// Prepares source systems with test data for all <see cref="TestArtefacts"/>.
        /// </summary>
        public void Prepare()
        {
            // Runs the artefacts in a fixed order: SQL Server, then compact, then file server. The
            // file server call is made through the TestArtefactBase type.
            SqlServerTestArtefact.Prepare();
            CompactTestArtefact.Prepare();
            ((TestArtefactBase)FileServerTestArtefact).Prepare();
        }

        /// <summary>
        /// Performs any cleanup that needs to be done before exit.
        /// </summary>
        public void Cleanup()
        {
            // Cleans up in the same order as Prepare, not in reverse.
            SqlServerTestArtefact.Cleanup();
            CompactTestArtefact.Cleanup();
            ((TestArtefactBase)FileServerTestArtefact).Cleanup();
        }
    }
}
