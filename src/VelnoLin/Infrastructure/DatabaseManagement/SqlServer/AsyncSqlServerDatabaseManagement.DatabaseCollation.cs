using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Exposes operations for SQL Server database management tasks.
    /// </summary>
    public static partial class AsyncSqlServerDatabaseManagement
    {
#if Feature_Async
		/// <summary>
		/// Retrieves the collation of the database.
		/// </summary>
		/// <param name="masterDatabaseDescriptor">Database descriptor of Master database.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="cancellationToken">A cooperative cancellation token.</param>
		/// <returns>Returns the collation name of the database.</returns>
		public async static Task<string> RetrieveCollationAsync(this DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand> database = new ();
            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            var sql = new StringBuilder()
                .AppendLine("USE MASTER;")
                .AppendLine("SELECT collation_name")
                .AppendLine("FROM sys.databases")
                .AppendLine("WHERE name=@databaseName")
                .ToString();

            return await database.RetrieveValueAsync<System.Data.SqlClient.SqlParameter, string>(connectionString, sql, cancellationToken, new System.Data.SqlClient.SqlParameter("@databaseName", databaseName)).ConfigureAwait(false);
        }
#endif

#if Feature_Async
		/// <summary>
		/// Creates database.
		/// </summary>
		/// <param name="masterDatabaseDescriptor">Database descriptor of Master database.</param>
		/// <param name="databaseName">Database name.</param>
		/// <param name="cancellationToken">A cooperative cancellation token.</param>
		public static async Task CreateDatabaseAsync(this DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var quotedDatabaseName = "[" + databaseName.Replace("]", "]]") + "]";
            var sql = new StringBuilder()
                .AppendLine($"CREATE DATABASE {quotedDatabaseName};")
                .AppendLine($"ALTER DATABASE {quotedDatabaseName} SET RECOVERY SIMPLE;")
                .AppendLine($"ALTER DATABASE {quotedDatabaseName} COLLATE Latin1_General_CI_AS;")
                .ToString();
            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand> database = new ();
            await database.ExecuteAsync<System.Data.SqlClient.SqlParameter>(connectionString, sql, cancellationToken).ConfigureAwait(false);
        }
#endif

#if Feature_Async
        /// <summary>
        /// Alters database.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of Master database.</param>
        /// <param name="databaseName">Database name.</param>
        /// <param name="collation">Collation.</param>
        /// <param name="cancellationToken">A cooperative cancellation token.</param>
        public async static Task AlterDatabaseAsync(this DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string collation, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNullOrWhiteSpace(collation, nameof(collation));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));
            Assertion.IsTrue(collation.All(c => char.IsLetterOrDigit(c) || c == '_'), "Collation name is invalid.");

            var quotedDatabaseName = "[" + databaseName.Replace("]", "]]") + "]";
            var sql = new StringBuilder()
                .AppendLine("USE MASTER;")
                .AppendLine($"ALTER DATABASE {quotedDatabaseName} COLLATE {collation};")
                .ToString();
            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand> database = new ();
            await database.ExecuteAsync<System.Data.SqlClient.SqlParameter>(connectionString, sql, cancellationToken).ConfigureAwait(false);
        }
#endif
    }
}
