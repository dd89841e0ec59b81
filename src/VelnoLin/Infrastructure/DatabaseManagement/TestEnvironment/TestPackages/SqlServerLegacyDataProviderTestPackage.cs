/*
 * Holds connection descriptors for the legacy SQL Server data provider tests and prepares nothing
 * itself, since Prepare and Cleanup are empty. Unlike the other packages, it does not set
 * PackageName.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// This package configures all needed specific state for the SqlServerDataProvider tests.
    /// </summary>
    internal class SqlServerLegacyDataProviderTestPackage : TestPackageBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localSqlServerTestArtefactModel">The local sql server test artefact model.</param>
        public SqlServerLegacyDataProviderTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel)
        {
            // A null model stops construction before any descriptor is built.
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);

            LocalSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            LocalSqlServerDatabaseDescriptor = LocalSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor();
            // Built by the same parameterless call as LocalSqlServerDatabaseDescriptor.
            LocalSqlServerDatabaseDescriptorWithoutPooling = LocalSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor();
            LocalSqlServerMasterDatabaseDescriptor = LocalSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Public readonly fields, set only in the constructor.
        /// </summary>
        public readonly SqlServerTestArtefactModel LocalSqlServerTestArtefactModel;
        public readonly DatabaseDescriptor
            LocalSqlServerDatabaseDescriptor,
            LocalSqlServerDatabaseDescriptorWithoutPooling,
            LocalSqlServerMasterDatabaseDescriptor;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Empty, so tests get only the descriptors from this package.
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Nothing to undo, since Prepare creates nothing.
        /// </summary>
        public override void Cleanup()
        {
        }

        #endregion Methods
    }
}
