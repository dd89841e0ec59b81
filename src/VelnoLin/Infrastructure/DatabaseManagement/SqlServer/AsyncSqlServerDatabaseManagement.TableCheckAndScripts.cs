/*
 * Checks whether a named base table exists in the dbo schema of a SQL Server database, and runs
 * T-SQL scripts given as text or as a file path. The existence check sends a parameterized
 * INFORMATION_SCHEMA query and treats any returned name as a match. The file runner reads the file
 * and passes its text to the script runner. The script runner opens a SqlConnection, wraps it in
 * an SMO ServerConnection, and returns the informational messages the server sent while the script
 * ran.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Reusable logic for testing and provisioning Microsoft SQL Server databases and their tables'.
    /// </summary>
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Indicates whether the <paramref name="table"/> exists in the <see cref="DatabaseDescriptor"/>'s database.
        /// </summary>
        public virtual async Task<bool> IndicateIfTableExistsAsync(string table, DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            // Both guards run before any connection is made, so a wrong database system or a blank
            // table name fails without touching the server.
            databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.NotNullOrWhiteSpace(table, () => table);

            var database = new Database<SqlConnection, SqlCommand>();

            var parameters = new[]
            {
                new SqlParameter()
                {
                    // Both parameters are Unicode strings of length 128, the length of SQL Server
                    // identifiers.
                    ParameterName = "Database",
                    DbType = DbType.String,
                    Size = 128,
                    Value = databaseDescriptor.Database
                },
                new SqlParameter()
                {
                    ParameterName = "Table",
                    DbType = DbType.String,
                    Size = 128,
                    Value = table
                }
            };

            // The query yields a row only for a base table in dbo, so views and tables in other
            // schemas count as absent.
            var x = await database.RetrieveValueAsync<SqlParameter, string>(databaseDescriptor.BuildConnectionString(),
                    "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_CATALOG=@Database AND TABLE_SCHEMA = 'dbo' AND TABLE_NAME = @Table",
                    cancellationToken, parameters)
                .ConfigureAwait(false);

            // A null value means no row matched, which gives false.
            return x != null;
        }

        /// <summary>
        /// See: https://stackoverflow.com/questions/51803161/c-sharp-execute-sql-script-when-using-sqlconnection
        /// </summary>
        /// <param name="sqlScriptContent">The SQL script's text.</param>
        /// <param name="connectionString">A <see cref="SqlConnection"/> connection string.</param>
        public virtual async Task<IEnumerable<string>> RunSqlScriptAsync(string sqlScriptContent, string connectionString, CancellationToken cancellationToken)
        {
            var infoMessages = new List<string>();

            // The local handler writes into the captured list, so messages raised during execution
            // land in the list that is returned.
            void InfoMessageEventHandler(object sender, SqlInfoMessageEventArgs eventArgs) => infoMessages.Add(eventArgs.Message);

            using (var conn = new SqlConnection(connectionString))
            {
                await conn.OpenAsync(cancellationToken).ConfigureAwait(false);

                // Cancellation is checked only before execution, because the SMO ExecuteNonQuery
                // call takes no token and cannot be stopped once started.
                cancellationToken.ThrowIfCancellationRequested();

                var serverConn = new ServerConnection(conn);

                try
                {
                    var server = new Server(serverConn);

                    cancellationToken.ThrowIfCancellationRequested();

                    server.ConnectionContext.InfoMessage += InfoMessageEventHandler;
                    // SMO splits the script on GO separators and runs each batch, which a plain
                    // SqlCommand would reject.
                    server.ConnectionContext.ExecuteNonQuery(sqlScriptContent);
                    server.ConnectionContext.InfoMessage -= InfoMessageEventHandler;

                    return infoMessages;
                }
                finally
                {
                    // Disconnect runs even when the script throws; the using block then disposes
                    // the underlying connection.
                    serverConn.Disconnect();
                }
            }
        }

        /// <summary>
        /// See: https://stackoverflow.com/questions/51803161/c-sharp-execute-sql-script-when-using-sqlconnection
        /// </summary>
        /// <param name="sqlScriptFileFullName">A file full path.</param>
        /// <param name="connectionString">A <see cref="SqlConnection"/> connection string.</param>
        public virtual async Task<IEnumerable<string>> RunSqlScriptFileAsync(string sqlScriptFileFullName, string connectionString, CancellationToken cancellationToken)
        {
            // The whole file is read synchronously into memory before the script runs.
            var sqlScriptContent = File.ReadAllText(sqlScriptFileFullName);
            return await RunSqlScriptAsync(sqlScriptContent, connectionString, cancellationToken).ConfigureAwait(false);
        }
    }
}
