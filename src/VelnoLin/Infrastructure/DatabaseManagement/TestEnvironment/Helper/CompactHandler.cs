/*
 * Builds a SQL Server Compact test database by running up to two script files against a descriptor
 * whose connection string names the given database as its data source. The schema script, when
 * given, runs before the content script. Each returned message goes to ThrowOnError before the
 * next step.
 */
using System.Diagnostics;

using System.Diagnostics.CodeAnalysis;

using System.IO;

using VelnoLin.Infrastructure.Core.Assertions;

using VelnoLin.Infrastructure.Core.TestEnviroment.Helper;

using VelnoLin.Infrastructure.DatabaseManagement.Contracts;



namespace VelnoLin.Infrastructure.DatabaseManagement.TestEnvironment.Helper

{
    [ExcludeFromCodeCoverage]

    [DebuggerNonUserCode]

    public class CompactHandler

    {

        private readonly CompactDatabaseManagement _databaseManagement = new CompactDatabaseManagement();



        public void PrepareDatabase(string databaseName, string schemaDefinitionScript = null, string contentDefinitionScript = null)

        {

            Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);



            var databaseDescriptor = new DatabaseDescriptor(

                DatabaseSystemName.SqlServerCe,

                $"Data Source={databaseName}");



            string message;

            if (schemaDefinitionScript != null)

            {

                // The argument is a file path, and the whole file text is sent as one script in a
                // single ExecuteScript call.
                var script = File.ReadAllText(schemaDefinitionScript);

                _databaseManagement.ExecuteScript(databaseDescriptor, script, out message);

                message.ThrowOnError();

            }



            if (contentDefinitionScript != null)

            {

                var script = File.ReadAllText(contentDefinitionScript);

                _databaseManagement.ExecuteScript(databaseDescriptor, script, out message);

                message.ThrowOnError();

            }

        }

    }

}
