/*
 * Extends the shared SQL Server artefact model with ready-made connection descriptors. Initialize
 * lets the base class run first, then builds four descriptors from connection strings that the
 * base class supplies: master, seed master, default database, and master with integrated security.
 * The two Get...For methods build a new descriptor on each call for a named database, using either
 * the default or the admin connection string.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels

{

    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    public class SqlServerTestArtefactModel : SqlServerTestArtefactModelBase

    {

        public DatabaseDescriptor MasterDatabaseDescriptor { get; private set; }

        public DatabaseDescriptor SeedMasterDatabaseDescriptor { get; private set; }

        public DatabaseDescriptor DefaultDatabaseDescriptor { get; private set; }

        public DatabaseDescriptor MasterDatabaseDescriptorWithIntegratedSecurty { get; private set; }



        protected override void Initialize()

        {

            // The four descriptor properties stay null until this method runs, and their private
            // setters mean nothing outside this class can reassign them.
            base.Initialize();



            MasterDatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetDefaultMasterConnectionString());

            SeedMasterDatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetSeedMasterConnectionString());

            DefaultDatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetDefaultConnectionString());

            MasterDatabaseDescriptorWithIntegratedSecurty = new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetMasterConnectionStringWithIntegratedSecurity());

        }



        /// <summary>
        /// Only the database name is checked, so a blank name fails the assertion before any
        /// connection string is built. isFullName and version are passed through unchanged.
        /// </summary>
        public DatabaseDescriptor GetDefaultDatabaseDescriptorFor(bool isFullName, string database, string version = null)

        {

            Assertion.NotNullOrWhiteSpace(database, () => database);



            return new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetDefaultConnectionStringForDatabase(isFullName, database, version));

        }



        public DatabaseDescriptor GetDefaultAdminDatabaseDescriptorFor(bool isFullName, string database, string version = null)

        {

            Assertion.NotNullOrWhiteSpace(database, () => database);



            return new DatabaseDescriptor(DatabaseSystemName.SqlServer, GetDefaultAdminConnectionStringForDatabase(isFullName, database, version));

        }

    }

}
