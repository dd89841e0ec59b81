/*
 * Offers two asynchronous SQL Server operations run through the master database: listing the
 * databases a login owns, and making a login the owner of a database. Each method checks that the
 * descriptor is a SQL Server master descriptor, builds a connection string from it, composes the
 * SQL text, and runs it with a new Database<SqlConnection, SqlCommand> instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Database;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <inheritdoc />
        public virtual async Task<IEnumerable<string>> GetLoginDatabaseNames(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            // Both methods require a SQL Server master descriptor before any connection is opened.
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            var connectionString = masterDatabaseDescriptor.BuildConnectionString();
            // Matches each database's owner SID to a server principal. Databases whose owner has
            // no principal get a null sp.name, so the WHERE clause drops them.
            var sql = new StringBuilder()
                .AppendLine("USE [MASTER];")
                .AppendLine("SELECT db.name AS DatabaseName")
                .AppendLine("FROM sys.databases db left join sys.server_principals sp on db.owner_sid=sp.sid")
                .AppendLine("WHERE sp.name = @LoginName")
                .ToString();

            var database = new Database<SqlConnection, SqlCommand>();
            // Binds @LoginName as a parameter instead of splicing it into the text. The size of
            // 128 matches the length of sysname.
            var parameter = new SqlParameter
            {
                ParameterName = "LoginName",
                SqlDbType = SqlDbType.NVarChar,
                Size = 128,
                Value = loginName
            };
            // Reads the first column of each row as the database name.
            return await database.QueryAsync(connectionString, sql, r => r.GetString(0), cancellationToken, parameter).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public virtual async Task SetLoginDatabaseOwner(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string loginName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            var connectionString = masterDatabaseDescriptor.BuildConnectionString();
            // Identifiers cannot be parameters here, so each name is bracket-quoted with "]"
            // doubled; for example, a]b becomes [a]]b]. USE makes sp_changedbowner act on that
            // database.
            var sql = new StringBuilder()
                .AppendLine("USE [" + databaseName?.Replace("]", "]]") + "];")
                .AppendLine("EXEC sp_changedbowner [" + loginName?.Replace("]", "]]") + "];")
                .ToString();

            var database = new Database<SqlConnection, SqlCommand>();
            // Sends both statements as one batch and returns no rows.
            await database.ExecuteAsync(connectionString, sql, cancellationToken).ConfigureAwait(false);
        }
    }
}
