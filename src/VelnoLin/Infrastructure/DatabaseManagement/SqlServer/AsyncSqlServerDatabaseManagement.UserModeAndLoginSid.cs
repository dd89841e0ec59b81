using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Manages a SQL Server database.
    /// </summary>
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Sets the specified database in single-user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The master database descriptor.</param>
        /// <param name="databaseName">The name of the database.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task SetDatabaseInSingleUserModeAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            // Only a SQL Server master descriptor is accepted, since db_id and ALTER DATABASE are
            // issued from master.
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var databaseNameAsSqlString = SqlSmoObject.MakeSqlString(databaseName);

            // The IF guard makes this a no-op when the database does not exist, instead of
            // failing. WITH ROLLBACK IMMEDIATE rolls back open transactions in other sessions so
            // the mode change does not wait on them.
            var sql = new StringBuilder()
                .AppendLine($"IF db_id({databaseNameAsSqlString}) IS NOT NULL")
                .AppendLine($"ALTER DATABASE [{databaseName.Replace("]", "]]")}]")
                .AppendLine("SET SINGLE_USER WITH ROLLBACK IMMEDIATE;")
                .ToString();

            var masterConnectionString = masterDatabaseDescriptor.BuildConnectionString();

            // The command runs against master because ALTER DATABASE cannot switch a database
            // while this connection is using it.
            await new Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand>()
                .ExecuteAsync<System.Data.SqlClient.SqlParameter>(masterConnectionString, sql, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the specified database in multi-user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The master database descriptor.</param>
        /// <param name="databaseName">The name of the database.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task SetDatabaseInMultiUserModeAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var databaseNameAsSqlString = SqlSmoObject.MakeSqlString(databaseName);

            // Same guard and quoting as in single-user mode; the target changes only in the SET
            // clause.
            var sql = new StringBuilder()
                .AppendLine($"IF db_id({databaseNameAsSqlString}) IS NOT NULL")
                .AppendLine($"ALTER DATABASE [{databaseName.Replace("]", "]]")}]")
                .AppendLine("SET MULTI_USER WITH ROLLBACK IMMEDIATE;")
                .ToString();

            var masterConnectionString = masterDatabaseDescriptor.BuildConnectionString();

            await new Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand>()
                .ExecuteAsync<System.Data.SqlClient.SqlParameter>(masterConnectionString, sql, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the login SID (security ID) of the login on SQL Server.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The master database descriptor.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="loginName">The name of the login.</param>
        /// <returns>Returns the SID or null if not found.</returns>
        public async Task<string> GetLoginSidAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string loginName,
            CancellationToken cancellationToken)
        {
            Assertion.NotNull(masterDatabaseDescriptor, nameof(masterDatabaseDescriptor));
            Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));

            var masterDatabaseConnectionString = masterDatabaseDescriptor.BuildConnectionString();
            // A name containing "_fenterix_" is matched with LIKE, so any % or _ in it acts as a
            // wildcard and more than one principal can match; every other name must match exactly.
            var isWindowsLogin = !loginName.Contains("_fenterix_");

            // The caller's token is not passed here, so this lookup cannot be cancelled. The login
            // name is always sent as the @loginName parameter, never spliced into the text.
            var sid = await new Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand>()
                .ExecuteScalarAsync<string>($"SELECT sid from sys.server_principals WHERE name {(isWindowsLogin ? "=" : "LIKE")} @loginName", masterDatabaseConnectionString, CancellationToken.None, parameters: new { loginName }).ConfigureAwait(false);

            return sid;
        }
    }
}
