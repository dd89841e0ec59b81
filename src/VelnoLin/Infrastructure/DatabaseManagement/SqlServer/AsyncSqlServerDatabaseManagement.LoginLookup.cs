using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.ExtensionMethods;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.AppConfiguration;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Represents a asynchronous class to support common database management actions for SQL Server SQL when using System.Data.SqlClient ADO.NET.
    /// </summary>
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        /// <summary>
        /// Takes a login name and scans for a database user based on the name. Returns the name of the user
        /// if found, else null.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Must be a master database descriptor for SQL server.</param>
        /// <param name="loginName">Name of the server login name.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The user name if it exists, else null.</returns>
        public static async Task<string> FindAnyUserForLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            // All methods here connect through the master descriptor, so it must be a SQL Server
            // master database; other descriptors are rejected before any connection is opened.
            Assertion.NotNull(masterDatabaseDescriptor, nameof(masterDatabaseDescriptor));
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            var isWindowsLogin = IsWindowsLogin(loginName);

            // Only SQL logins (type 'S') and Windows user logins (type 'U') are searched; a
            // Windows login is matched through a LIKE pattern built from the name, any other name
            // by exact equality.
            var commandHead = new StringBuilder()
                .AppendLine($"SELECT name from master.sys.server_principals where type in ('S', 'U') ")
                .ConditionallyAppendLine(() => !isWindowsLogin, "and name = @LoginName")
                .ConditionallyAppendLine(() => isWindowsLogin, "and name like @LoginName");
            var commandText = commandHead.ToString();

            var database = new Database<SqlConnection, SqlCommand>();

            // Size 128 matches the sysname length of principal names; a longer value is cut to 128
            // characters when sent, so a longer name can never match.
            var loginNameParameter = new SqlParameter()
            {
                ParameterName = "LoginName",
                SqlDbType = SqlDbType.NVarChar,
                Size = 128,
                Value = isWindowsLogin ? CreateAccountNameLikePattern(loginName) : loginName
            };

            // Only the first column of the first row is returned, so when a LIKE pattern matches
            // several principals the result depends on row order; with no match the result is
            // null.
            var flowResult = await database
                .RetrieveValueAsync<SqlParameter, string>(
                    connectionString,
                    commandText,
                    cancellationToken,
                    loginNameParameter)
                .ConfigureAwait(false);

            return flowResult;
        }

        /// <summary>
        /// Takes a database, user name, and scans for the server login name for whom the user is mapped. Returns null if
        /// no match found.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Must be a master database descriptor for SQL server.</param>
        /// <param name="databaseName">Name of the database to scan in the operation.</param>
        /// <param name="userName">Name of the user to search for in the inspected database.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The login name if found, or else null.</returns>
        public static async Task<string> FindServerLoginForDatabaseUserAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken)
        {
            Assertion.NotNull(masterDatabaseDescriptor, nameof(masterDatabaseDescriptor));
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            // The user name is tested with the same Windows-login rule as a login name, so a user
            // named like a Windows account is matched by LIKE pattern rather than by equality.
            var isWindowsLogin = IsWindowsLogin(userName);

            var commandHead = new StringBuilder()
                .AppendLine($"USE [{databaseName.Replace("]", "]]")}];")
                .AppendLine($"SELECT sp.name FROM sys.database_principals dp INNER JOIN sys.server_principals sp ON sp.sid = dp.sid ")
                .ConditionallyAppendLine(() => !isWindowsLogin, "WHERE dp.name = @UserName")
                .ConditionallyAppendLine(() => isWindowsLogin, "WHERE dp.name like @UserName");
            var commandText = commandHead.ToString();

            var database = new Database<SqlConnection, SqlCommand>();

            var loginNameParameter = new SqlParameter()
            {
                ParameterName = "UserName",
                SqlDbType = SqlDbType.NVarChar,
                Size = 128,
                Value = isWindowsLogin ? CreateAccountNameLikePattern(userName) : userName
            };

            var flowResult = await database
                .RetrieveValueAsync<SqlParameter, string>(
                    connectionString,
                    commandText,
                    cancellationToken,
                    loginNameParameter)
                .ConfigureAwait(false);

            return flowResult;
        }

        /// <summary>
        /// Takes a server login and password, and establishes that login on the system (if it does not exists).
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Must be a master database descriptor for SQL server.</param>
        /// <param name="loginName">Name of the server login name.</param>
        /// <param name="password">If the login is not windows-aware then this must contain the password.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public static async Task EnsureLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string loginName,
            string password,
            CancellationToken cancellationToken)
        {
            Assertion.NotNull(masterDatabaseDescriptor, nameof(masterDatabaseDescriptor));
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

            Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
            // The password must be non-null even for a Windows login, because the password
            // parameter is always sent, though the Windows branch never reads it.
            Assertion.NotNull(password, nameof(password));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            var connectionString = masterDatabaseDescriptor.BuildConnectionString();

            try
            {
                var isWindowsLogin = IsWindowsLogin(loginName);

                // The existence check and the CREATE or ALTER run as one batch, so a second call
                // for an existing SQL login resets its password instead of failing; for an
                // existing Windows login @Statement stays NULL and nothing is executed.
                var commandHead = new StringBuilder()
                    .AppendLine($"USE [master];")
                    .AppendLine($"DECLARE @Statement NVARCHAR(MAX);")
                    .AppendLine($"IF NOT EXISTS (SELECT loginname FROM master.dbo.syslogins WHERE name COLLATE DATABASE_DEFAULT = @LoginName)")
                    .AppendLine($"BEGIN")
                    .ConditionallyAppendLine(() => !isWindowsLogin, "SET @Statement = N'CREATE LOGIN ' + QUOTENAME(@LoginName) + N' WITH PASSWORD = ' + QUOTENAME(@Password, N'''');")
                    .ConditionallyAppendLine(() => isWindowsLogin, "SET @Statement = N'CREATE LOGIN ' + QUOTENAME(@LoginName) + N' FROM WINDOWS;';")
                    .AppendLine($"END")
                    .AppendLine($"ELSE")
                    .AppendLine($"BEGIN")
                    .ConditionallyAppendLine(() => !isWindowsLogin, "SET @Statement = N'ALTER LOGIN ' + QUOTENAME(@LoginName) + N' WITH PASSWORD = ' + QUOTENAME(@Password, N'''');")
                    .ConditionallyAppendLine(() => isWindowsLogin, "SET @Statement = NULL;")
                    .AppendLine($"END")
                    .AppendLine($"IF @Statement IS NOT NULL EXEC sp_executesql @Statement;")
                    .AppendLine();
                var commandText = commandHead.ToString();

                var database = new Database<SqlConnection, SqlCommand>();

                var loginParameter = new SqlParameter()
                {
                    ParameterName = "LoginName",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 128,
                    Value = loginName
                };

                // Passwords longer than 128 characters are cut to 128 when sent, so the stored
                // password would differ from the one passed in.
                var passwordParameter = new SqlParameter()
                {
                    ParameterName = "Password",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 128,
                    Value = password
                };

                await database
                    .ExecuteAsync(
                        connectionString,
                        commandText,
                        cancellationToken,
                        loginParameter,
                        passwordParameter)
                    .ConfigureAwait(false);
            }
            catch (Exception thrownOnStatementExecution)
            {
                // Failures are logged and then rethrown, so the returned task faults when the
                // login was not created or altered.
                LoggingContract.Fatal(thrownOnStatementExecution);
                throw;
            }
        }
    }
}
