/*
 * Reads the schema version of the SIDEXIS database on SQL Server. The method first validates the
 * descriptor and builds a connection string from it. It then runs a T-SQL batch that selects the
 * CurrentVersion entry from the Configuration table when that table exists, and a NULL column
 * otherwise. The single string returned by the generic Database helper is parsed into a Version,
 * and a blank result maps to null.
 */
using Microsoft.SqlServer.Management.Dmf;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public static class SidexisDatabaseManagement
    {
        /// <summary>
        /// SQL Server collation name: Latin1 code page, case-insensitive and accent-sensitive.
        /// </summary>
        public const string SidexisCollation = "Latin1_General_CI_AS";

        /// <summary>
        /// This is matched case-insensitively against the descriptor's database and is also written
        /// literally into the query text, so the two must agree.
        /// </summary>
        public const string SidexisDatabaseName = "SIDEXIS";

        /// <summary>
        /// Raises <exception cref="ArgumentNullException"> when <paramref name="databaseDescriptor"/> is <c>null</c>.</exception>
        /// </summary>
        /// <returns>
        /// <list type="table">
        /// <item>A <c>null</c> value if the operation did not return a value of type System.Version.</item>
        /// <item>The <see cref="Version"/> of the passed <see cref="DatabaseDescriptor"/>.<see cref="DatabaseDescriptor.Database"/>.</item>
        /// </list>
        /// </returns>
        public static async Task<Version?> TryGetDbSchemaVersionAsync(DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            // These guards run before any connection string is built. The descriptor must target
            // SQL Server and the SIDEXIS database, because the T-SQL and SqlConnection below
            // assume both.
            Assertion.NotNull(databaseDescriptor, nameof(databaseDescriptor));
            databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(string.Equals(databaseDescriptor.Database, SidexisDatabaseName, StringComparison.InvariantCultureIgnoreCase), "Sidexis Database descriptor expected.");

            var connectionString = databaseDescriptor.BuildConnectionString();
            // OBJECT_ID with type 'U' checks for a user table, so a database without Configuration
            // returns a NULL column instead of raising an invalid-object error.
            var requestString = new StringBuilder()
                                .AppendLine("IF OBJECT_ID('Configuration', 'U') IS NOT NULL                                  ")
                                .AppendLine("BEGIN                                                                           ")
                                .AppendLine("  SELECT [ConfigValue] as CurrentDbSchemaVersion                                ")
                                .AppendLine("  FROM [SIDEXIS].[dbo].[Configuration]                                          ")
                                .AppendLine("  WHERE [ConfigKey] = 'CurrentVersion'                                          ")
                                .AppendLine("END                                                                             ")
                                .AppendLine("ELSE                                                                            ")
                                .AppendLine("BEGIN                                                                           ")
                                .AppendLine("  SELECT NULL as CurrentDbSchemaVersion                                         ")
                                .AppendLine("END                                                                             ")
                                .ToString(); ;

            var version = await new Database<SqlConnection, SqlCommand>()
                 .RetrieveValueAsync<SqlParameter, string>(connectionString, requestString, cancellationToken).ConfigureAwait(false);
            
            // Null, empty or whitespace text gives null. Other text must parse as a Version with
            // at least major.minor, so "3.1" yields 3.1, while "3" or "abc" throws.
            return string.IsNullOrWhiteSpace(version) ? null : new Version(version);
        }
    }
}
#nullable disable
