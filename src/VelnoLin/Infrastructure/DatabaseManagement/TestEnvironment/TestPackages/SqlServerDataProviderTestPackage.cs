/*
 * Prepares a CrudOperations database on the local SQL Server and two light edition license rows
 * for the SQL Server data provider tests. The constructor keeps the model, builds a
 * SqlServerHandler and two descriptors, and turns the values of LightEditionLicense into two
 * LightEditionLicenseItem objects. Prepare creates the database and then replaces both license
 * rows. Cleanup drops the database again.
 */
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment;
using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestModules;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels;
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestPackages
{
    /// <summary>
    /// Sets up all Sql Server, Sql Express and Compact specific test data needed to execute the unittests.
    /// </summary>
    internal class SqlServerDataProviderTestPackage : TestPackageBase
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localSqlServerTestArtefactModel">The local sql server test artefact model.</param>
        public SqlServerDataProviderTestPackage(SqlServerTestArtefactModel localSqlServerTestArtefactModel)
        {
            Assertion.NotNull(localSqlServerTestArtefactModel, () => localSqlServerTestArtefactModel);

            // GetType().Name yields SqlServerDataProviderTestPackage here.
            PackageName = GetType().Name;
            LocalSqlServerTestArtefactModel = localSqlServerTestArtefactModel;
            SqlServerDatabaseHandler = new SqlServerHandler(localSqlServerTestArtefactModel);

            // The parameterless call gives the default descriptor; the call with true is what the
            // master descriptor is built from.
            LocalSqlServerDatabaseDescriptor = LocalSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor();
            LocalSqlServerMasterDatabaseDescriptor = LocalSqlServerTestArtefactModel.GetDefaultDatabaseDescriptorFor(true);

            // Set up light edition license records
            LightEditionLicenseItemBase1 = new LightEditionLicenseItem()
            {
                Id = Guid.Parse(LightEditionLicense.LiteEditionLicenseItemBase1Id),
                BaseChecksum = Guid.Parse(LightEditionLicense.LiteEditionLicenseItemBase1Checksum),
                Content = LightEditionLicense.LiteEditionLicenseItemBase1Content,
            };

            // Like the item above, this one reads its Id and checksum strings through Guid.Parse,
            // so a malformed value in LightEditionLicense throws during construction.
            LightEditionLicenseItemBase2 = new LightEditionLicenseItem()
            {
                Id = Guid.Parse(LightEditionLicense.LiteEditionLicenseItemBase2Id),
                BaseChecksum = Guid.Parse(LightEditionLicense.LiteEditionLicenseItemBase2Checksum),
                Content = LightEditionLicense.LiteEditionLicenseItemBase2Content,
            };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The property initializer runs before the constructor body, so the license data is ready
        /// when the items are built. It is private, so tests reach the data only through the two
        /// items.
        /// </summary>
        private LightEditionLicense LightEditionLicense { get; } = LightEditionLicense.Create();

        #endregion Properties

        #region Fields

        public readonly SqlServerTestArtefactModel LocalSqlServerTestArtefactModel;
        public readonly DatabaseDescriptor LocalSqlServerDatabaseDescriptor;
        public readonly DatabaseDescriptor LocalSqlServerMasterDatabaseDescriptor;
        public readonly LightEditionLicenseItem
            LightEditionLicenseItemBase1,
            LightEditionLicenseItemBase2;

        /// <summary>
        /// Public, so tests can reuse the same handler against the local server.
        /// </summary>
        public readonly SqlServerHandler SqlServerDatabaseHandler;

        #endregion Fields

        #region Methods

        /// <summary>
        /// The database step runs before the license rows are written.
        /// </summary>
        public override void Prepare()
        {
            PrepareDatabase();
            PrepareTable();
        }

        public override void Cleanup()
        {
            // Drops the CrudOperations database that PrepareDatabase created.
            CleanupDatabase();
        }

        private void CleanupDatabase()
        {
            SqlServerDatabaseHandler.DropDatabase(TestModuleBase.GetFullNameFor("CrudOperations"));
        }

        private void PrepareDatabase()
        {
            SqlServerDatabaseHandler.PrepareDatabase(TestModuleBase.GetFullNameFor("CrudOperations"));
        }

        /// <summary>
        /// Deletes both license Ids and then saves both items, so a rerun does not start with rows
        /// left over from an earlier run.
        /// </summary>
        private void PrepareTable()
        {
            var dataProvider = new SqlServerDataProvider();

            dataProvider.DeleteLightEditionLicenseItem(LocalSqlServerDatabaseDescriptor, LightEditionLicenseItemBase1.Id, out string errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            dataProvider.DeleteLightEditionLicenseItem(LocalSqlServerDatabaseDescriptor, LightEditionLicenseItemBase2.Id, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            dataProvider.SaveLightEditionLicenseItem(LocalSqlServerDatabaseDescriptor, LightEditionLicenseItemBase1, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);

            dataProvider.SaveLightEditionLicenseItem(LocalSqlServerDatabaseDescriptor, LightEditionLicenseItemBase2, out errorMessage);
            TestHelper.ThrowOnError(errorMessage);
        }

        #endregion Methods
    }
}
