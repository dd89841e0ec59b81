using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// A database management base class for SQL Server.
    /// </summary>
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Gets the login name of the owner of the specified database.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">A descriptor of the master database.</param>
        /// <param name="databaseName">The name of the database, whose owner's login name is desired.</param>
        /// <param name="cancellationToken">A propagation notification that cancellation should be requested.</param>
        /// <returns>A task, whose completion results in a login name.</returns>
        public async Task<string> GetLoginNameOfDatabaseAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert();

            // The query reads server-wide catalog views, so a descriptor for any database but
            // master is refused.
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            var sql = masterDatabaseDescriptor.BuildConnectionString();
            // The owner is joined with LEFT JOIN, so a database whose owner SID matches no server
            // principal still yields a row, with a null login name.
            var commands = new StringBuilder()
                .AppendLine("USE [MASTER];")
                .AppendLine("SELECT sp.name AS LoginName")
                .AppendLine("FROM sys.databases db left join sys.server_principals sp on db.owner_sid=sp.sid")
                .AppendLine("WHERE db.name = @databaseName").ToString();

            // The parameter is NVarChar(128), the size of a SQL Server identifier, so a longer
            // name is cut to that size.
            var databaseNameParameter = new SqlParameter
            {
                ParameterName = "DatabaseName",
                SqlDbType = System.Data.SqlDbType.NVarChar
            };
            databaseNameParameter.Size = 128;
            databaseNameParameter.Value = databaseName;

            var database = new Database<SqlConnection, SqlCommand>();
            return await database.RetrieveValueAsync<SqlParameter, string>(sql, commands, cancellationToken, databaseNameParameter).ConfigureAwait(false);
        }

        /// <summary>
        /// Changes the database of the specified login name.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">A descriptor of the master database.</param>
        /// <param name="databaseName">The name of the database, that should be connected to</param>
        /// <param name="loginName">The login name, whose mapped database name will be changed</param>
        /// <param name="cancellationToken">A propagation notification that cancellation should be requested.</param>
        /// <returns>A task, whose completion indicates that the target database has been changed for the specified login name.</returns>
        public async Task ChangeLoginDatabase(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string loginName, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert();
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var sql = masterDatabaseDescriptor.BuildConnectionString();
            // The procedure's parameters are given by name, so their order does not matter.
            var commands = "EXEC sp_defaultdb @Loginame = @LoginName, @defdb = @DatabaseName";

            var loginNameParameter = new SqlParameter
            {
                ParameterName = "LoginName",
                SqlDbType = System.Data.SqlDbType.NVarChar,
                Size = 128,
                Value = loginName
            };
            var databaseNameParameter = new SqlParameter
            {
                ParameterName = "DatabaseName",
                SqlDbType = System.Data.SqlDbType.NVarChar,
                Size = 128,
                Value = databaseName
            };

            var database = new Database<SqlConnection, SqlCommand>();
            await database.ExecuteAsync<SqlParameter>(sql, commands, cancellationToken, loginNameParameter, databaseNameParameter).ConfigureAwait(false);
        }

        /// <summary>
        /// Changes the authorization of the specified SQL schemas of the specified database to the specified user.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">A descriptor of the master database.</param>
        /// <param name="databaseName">The name of the database containing the specified schemas.</param>
        /// <param name="userName">The name of the user which should be authorized on the specified schemas.</param>
        /// <param name="schemaNames">The names of the schemas which authorizations should be changed.</param>
        /// <param name="cancellationToken">A propagation notification that cancellation should be requested.</param>
        /// <returns>A task, which completion indicates that the authorizations has been changed.</returns>
        /// <exception cref="ArgumentNullException">If the <paramref name="masterDatabaseDescriptor"/>, the <paramref name="databaseName"/>, the <paramref name="userName"/> or the <paramref name="schemaNames"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">If the <paramref name="databaseName"/>, the <paramref name="userName"/> is empty or no schema name had been provided with the specified array.</exception>
        public async Task ChangeDbSchemaAuthorizationsAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, string[] schemaNames, CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert();
            // The connection is opened on master and the batch itself switches to the target
            // database.
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
            // CancellationToken is a struct, so this check never fails.
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            // An empty array is rejected here so no batch is run that only switches database; a
            // null array reaches Any() and throws there.
            if (!schemaNames.Any())
                throw new ArgumentException("At least one schema name expected.");

            var sql = masterDatabaseDescriptor.BuildConnectionString();
            // Identifiers cannot be bound as parameters, so the database name is written into the
            // batch as a bracket-quoted identifier with "]" doubled, e.g. "a]b" becomes [a]]b].
            var commandsBuilder = new StringBuilder()
                .AppendLine($"USE [{databaseName.Replace("]", "]]")}];");

            // All schema changes go into one batch and run after the USE, so they apply to the
            // target database, not master.
            foreach (var schemaName in schemaNames)
            {
                // Brackets are doubled so a name containing "]" stays one quoted identifier; a
                // null schema name becomes an empty identifier, which the server rejects.
                commandsBuilder.Append("ALTER AUTHORIZATION ON SCHEMA::[" + (schemaName ?? string.Empty).Replace("]", "]]") + "] TO [" + userName.Replace("]", "]]") + "];");
            }

            var commands = commandsBuilder.ToString();

            var database = new Database<SqlConnection, SqlCommand>();
            await database.ExecuteAsync<SqlParameter>(sql, commands, cancellationToken).ConfigureAwait(false);
        }
    }
}
