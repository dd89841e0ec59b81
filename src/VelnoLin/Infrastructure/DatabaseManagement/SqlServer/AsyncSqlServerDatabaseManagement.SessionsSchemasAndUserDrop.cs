namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Database management asynchronous primitives for Microsoft SQL Server.
    /// </summary>
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Kills all database user sessions based on the login name.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Master database descriptor.</param>
        /// <param name="loginName">Login name.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A collection of user session identifiers/spids that were killed.</returns>
        /// <remarks>This primitive requires elevated permissions, however, it has the following limitations:
        /// 1) This primitive will not kill the current user session.
        /// 2) Teardown of a user session as part of parallelized test concurrency may drop sessions unrelated to the test.
        /// 3) The primitive queries against the server and will fail if the SQL Server instance has actions pending (RESTORE/DETACH).
        /// The same user session identifier could be used for more than one database user session.</remarks>
        public async static Task<ICollection<int>> KillUserSessions(
            DatabaseDescriptor masterDatabaseDescriptor,
            string loginName,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

            // Every statement here is written to run from a master connection. A descriptor for
            // any other database is rejected before a connection is opened.
            Assertion.IsTrue(
                masterDatabaseDescriptor.IsMaster(),
                "Master database descriptor is expected.");

            // Whitespace-only values are rejected, because they could never match a real login.
            Assertion.NotNullOrWhiteSpace(
                loginName,
                "loginName");

            Assertion.NotNull(
                cancellationToken,
                "cancellationToken");

            var connectionString = 
                masterDatabaseDescriptor.BuildConnectionString();

            // dm_exec_sessions lists sessions across the whole instance, not just one database.
            // Every session opened under the login matches, whichever database it is using.
            var sqlCommand = new StringBuilder()
                .AppendLine("SET NOCOUNT ON;")
                .AppendLine("DECLARE @Sessions TABLE (session_id smallint);")
                .AppendLine("INSERT INTO @Sessions (session_id)")
                .AppendLine("SELECT session_id")
                .AppendLine("FROM master.sys.dm_exec_sessions")
                .AppendLine("WHERE login_name = @LoginName AND session_id <> @@SPID;")
                .AppendLine("DECLARE @KillSql nvarchar(max) = N'';")
                .AppendLine("SELECT @KillSql = @KillSql + N'KILL ' + CAST(session_id AS nvarchar(10)) + N';' FROM @Sessions;")
                .AppendLine("IF LEN(@KillSql) > 0 EXEC sp_executesql @KillSql;")
                .AppendLine("SELECT session_id FROM @Sessions;").ToString();

            var sqlParameter = new SqlParameter
            {
                ParameterName = "LoginName",
                SqlDbType = SqlDbType.NVarChar
            };

            // Both login and user names are sysname, which is nvarchar(128). A fixed size of 128
            // matches that column type.
            sqlParameter.Size = 128;
            sqlParameter.Value = loginName;

            // The rows are copied into an array, so the caller gets a finished collection. When no
            // session matches, the result is an empty array rather than null.
            return (await new Database<SqlConnection, SqlCommand>()
                .QueryAsync(
                    connectionString, 
                    sqlCommand, 
                    rec => (int)rec.GetInt16(0),
                    cancellationToken, 
                    sqlParameter)
                .ConfigureAwait(false))
                .ToArray();
        }

        /// <summary>
        /// Returns a collection of schema names for all schemas that the user owns.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Master database descriptor.</param>
        /// <param name="databaseName">Database name.</param>
        /// <param name="userName">User name.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A collection of owner schemas.</returns>
        /// <remarks>This primitive may require elevated permissions.</remarks>
        public async static Task<ICollection<string>> GetOwnedSchemasAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

            Assertion.IsTrue(
                masterDatabaseDescriptor.IsMaster(),
                "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(
                databaseName,
                "databaseName");

            Assertion.NotNullOrWhiteSpace(
                userName,
                "userName");

            Assertion.NotNull(
                cancellationToken,
                "cancellationToken");

            var connectionString = 
                masterDatabaseDescriptor.BuildConnectionString();

            // The connection opens on master, so the batch begins with USE to switch to the target
            // database for the rest of the batch. The database name is bracket-quoted with "]"
            // doubled, as in the drop below. The user name, being a value, goes in as a parameter.
            var sqlCommand = new StringBuilder()
                .AppendLine($"USE [{databaseName.Replace("]", "]]")}];")
                .AppendLine("SELECT schema_name")
                .AppendLine("FROM information_schema.schemata")
                .AppendLine("WHERE schema_owner = @UserName").ToString();

            var sqlParameter = new SqlParameter
            {
                ParameterName = "UserName",
                SqlDbType = SqlDbType.NVarChar
            };

            // The size of 128 matches the sysname type of schema_owner.
            sqlParameter.Size = 128;
            sqlParameter.Value = userName;

            // The rows are copied into an array. A user who owns no schemas yields an empty array.
            return (await new Database<SqlConnection, SqlCommand>()
                .QueryAsync(
                    connectionString,
                    sqlCommand,
                    rec => rec.GetString(0),
                    cancellationToken,
                    sqlParameter)
                .ConfigureAwait(false))
                .ToArray();
        }

        /// <summary>
        /// Drops a database user asynchronously.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Master database descriptor.</param>
        /// <param name="databaseName">Database name.</param>
        /// <param name="userName">User name.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>An awaitable primitive.</returns>
        /// <remarks>This primitive requires elevated permissions.
        /// This primitive will throw an exception if the database user has object references.</remarks>
        public async static Task DropUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

            Assertion.IsTrue(
                masterDatabaseDescriptor.IsMaster(),
                "Master database descriptor is expected.");

            // Both names are required. An empty name would give an empty bracketed identifier,
            // which the batch cannot use.
            Assertion.NotNullOrWhiteSpace(
                databaseName,
                "databaseName");

            Assertion.NotNullOrWhiteSpace(
                userName,
                "userName");

            Assertion.NotNull(
                cancellationToken,
                "cancellationToken");

            var masterConnectionString =
                masterDatabaseDescriptor.BuildConnectionString();

            // DROP USER takes an identifier, not a value, so the name cannot be passed as a
            // parameter. Both names are bracket-quoted and each "]" is doubled, so a name like a]b
            // becomes [a]b]]] and stays a single identifier.
            var sqlCommand =
                new StringBuilder()
                    .AppendLine($"USE [{databaseName.Replace("]", "]]")}];")
                    .AppendLine($"DROP USER [{userName.Replace("]", "]]")}];")
                    .ToString();

            // The batch returns no rows. It fails if the user does not exist in the database, or
            // still owns schemas or objects.
            await new Database<SqlConnection, SqlCommand>()
                .ExecuteAsync<SqlParameter>(
                    masterConnectionString, 
                    sqlCommand, 
                    cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
