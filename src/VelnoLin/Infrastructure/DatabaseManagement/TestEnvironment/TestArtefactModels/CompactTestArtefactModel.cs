/*
 * Holds the fixed file name of the default SQL Server Compact test database. The constructor
 * builds a descriptor once from that name, as a Data Source connection string.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.TestArtefactModels

{
    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    public class CompactTestArtefactModel

    {

        public string DefaultDatabaseName

        {

            get { return "SidexisDBCurrent.sdf"; }

        }



        public DatabaseDescriptor DefaultDatabaseDescriptor { get; private set; }



        public CompactTestArtefactModel()

        {

            DefaultDatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServerCe, $"Data Source={DefaultDatabaseName}");

        }

    }

}
