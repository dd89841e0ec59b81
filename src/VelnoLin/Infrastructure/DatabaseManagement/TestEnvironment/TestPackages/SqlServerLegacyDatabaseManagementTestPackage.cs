/*
 * Supplies descriptors for the legacy SQL workflow tests: both master databases, local and remote,
 * and a local SidexisRepairLegacyVersion database at version 51. Prepare runs PrepareDatabases and
 * then PrepareData, and Cleanup runs CleanupDatabases. All three steps are empty, so the package
 * changes no server state and only its descriptors are of use.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// This test package configures all needed specific state for the legacy sql workflow tests.
    /// </summary>
    internal class SqlServerLegacyDatabaseManagementTestPackage : TestPackageBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localSqlServerTestArtefactModel">The local sql server test artefact model.</param>
        /// <param name="remoteSqlServerTestArtefactModel">The remote sql server test artefact model.</param>
        public SqlServerLegacyDatabaseManagementTestPackage(
            SqlServerTestArtefactModel localSqlServerTestArtefactModel,
            SqlServerTestArtefactModel remoteSqlServerTestArtefactModel
            )
        {
            // Both models are checked before anything is stored.
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);
            Assertion.NotNull(remoteSqlServerTestArtefactModel, () => remoteSqlServerTestArtefactModel);

            // GetType().Name yields SqlServerLegacyDatabaseManagementTestPackage here.
            PackageName = GetType().Name;
            _localSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            _remoteSqlServerTestArtefactModel = remoteSqlServerTestArtefactModel;
            LocalSqlServerMasterDatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);
            RemoteSqlServerMasterDatabaseDescriptor = _remoteSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);
            // The only versioned descriptor in this package, built from the local model.
            LocalRepairTestDatabaseDescriptor = _localSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(false, "SidexisRepairLegacyVersion", "51");
        }

        #endregion Constructors

        #region Fields

        private readonly SqlServerTestArtefactModel _localSqlServerTestArtefactModel, _remoteSqlServerTestArtefactModel;

        #endregion Fields

        #region Properties

        public DatabaseDescriptor LocalSqlServerMasterDatabaseDescriptor { get; private set; }
        public DatabaseDescriptor RemoteSqlServerMasterDatabaseDescriptor { get; private set; }
        public DatabaseDescriptor LocalRepairTestDatabaseDescriptor { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Databases come before data, the same order the other packages use.
        /// </summary>
        public override void Prepare()
        {
            PrepareDatabases();
            PrepareData();
        }

        /// <summary>
        /// Cleanup has only a database step; there is no data step on the way out.
        /// </summary>
        public override void Cleanup()
        {
            CleanupDatabases();
        }

        private void PrepareDatabases()
        {
        }

        private void PrepareData()
        {
        }

        private void CleanupDatabases()
        {
        }

        #endregion Methods
    }
}
