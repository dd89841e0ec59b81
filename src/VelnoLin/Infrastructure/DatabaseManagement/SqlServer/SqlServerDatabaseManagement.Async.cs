/*
 * Provides asynchronous SQL Server administration helpers. They check whether a login holds a
 * server role, run a script file through a logging executor, and read the database version and
 * service name. They also switch a database between single-user and multi-user mode, and back
 * private routines for logins, users, schema owners and sessions. Each method writes its T-SQL as
 * a string, escaping names with EscapeIdentifier, EscapeLiteral or QuoteName. It then runs that
 * text either through a new Database<SqlConnection, SqlCommand> created for that call or through
 * ExecuteSqlAsync, so no state is kept between calls. Dropping a user depends on order: owned
 * schemas go to dbo first, and only then is the user dropped.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Microsoft.SqlServer.Management.Smo;

    using VelnoLin.Fundamentals.Cryptography;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    using static VelnoLin.Infrastructure.DatabaseManagement.SqlServer.CommonDatabaseMgmtMethods;

    public static partial class AsyncSqlServerDatabaseManagement
    {
        /// <param name="masterDatabaseDescriptor">Database descriptor of a database connection that has the <see cref="ConnectionString.Server" /> field set</param>
        /// <param name="userName">Does support <see cref="SqlServerIntegratedSecurityUserName" />.</param>
        /// <param name="expectedServerRoleDescriptor">The expected <see cref="SqlServerRoleDescriptor" />.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        /// <returns>
        /// Returns true/false depending on whether the login has the expected role, or null if no server is set or the login does not exist.
        /// </returns>
        public static async Task<bool?> DoesUserHaveSqlServerRoleAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string userName,
            SqlServerRoleDescriptor expectedServerRoleDescriptor,
            CancellationToken cancellationToken)
        {
            // An empty or missing server name skips every query and falls through to the null
            // result, so callers can tell "not checkable" apart from false.
            if (masterDatabaseDescriptor.ConnectionString.Server.HasCharacters())
            {
                // The user name is converted to its SQL Server login form first, so the lookup
                // below searches sys.syslogins by that login name.
                var loginName = ToSqlServerLoginName(userName);
                // The lookup returns the name as stored in sys.syslogins, or null when no row
                // matches. That stored spelling, not the caller's input, is what the role query
                // matches on.
                var login = await DoTryGetLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);

                // A login that cannot be found yields null rather than false, as the returns
                // documentation promises.
                if (login.HasCharacters())
                {
                    // The role names are read from server-specific configuration under the key
                    // "SqlServerDatabaseRoleNames", which is the type's own name.
                    var roleNames = await DatabaseServerSpecificsProvider.GetConfigurationValueAsync<SqlServerDatabaseRoleNames>(
                        masterDatabaseDescriptor,
                        nameof(SqlServerDatabaseRoleNames),
                        cancellationToken).ConfigureAwait(false);

                    // This builds a LIKE pattern for the role name from the configured names and
                    // the expected descriptor. The pattern is bound as a parameter, so wildcards
                    // in it act as LIKE wildcards.
                    var roleNameLike = roleNames.GetLikesComparisonPattern(expectedServerRoleDescriptor);

                    // The inner query joins server_role_members to server_principals twice, once
                    // for the member and once for the role. The outer query only counts the rows,
                    // so any number of matching memberships counts as one yes.
                    var sql = $@"select count(*)
        from  (SELECT
                     dp2.[name] AS role_name
                  ,dp1.[type_desc]
                  ,isnull(dp1.[name] ,'-- no users --') AS loginName
                  ,dp1.[create_date]
                FROM
             sys.server_role_members AS rm
              JOIN sys.server_principals AS dp1 ON (rm.member_principal_id = dp1.principal_id)
              JOIN sys.server_principals AS dp2 ON (rm.role_principal_id = dp2.principal_id)
               where dp2.[name] like @roleNameLike
               and isnull(dp1.[name] ,'-- no users --') like @login) query";

                    // Both values are passed as SqlParameters instead of being spliced into the
                    // text. A null pattern is sent as an empty string, so the @roleNameLike
                    // parameter always carries a value.
                    var count = await new Database<SqlConnection, SqlCommand>().RetrieveValueAsync<SqlParameter, int>(
                        masterDatabaseDescriptor.ConnectionString,
                        sql,
                        cancellationToken,
                        new SqlParameter("@roleNameLike", (object)roleNameLike ?? string.Empty),
                        new SqlParameter("@login", login)).ConfigureAwait(false);

                    // Any count of one or more means the login is in at least one role whose name
                    // matches the pattern.
                    if (count >= 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the <see cref="masterDatabaseDescriptor"/> has the expected <see cref="SqlServerRoleDescriptor"/>.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><see cref="DatabaseDescriptor"/> to a master database.</param>
        /// <param name="expectedServerRoleDescriptor">The <see cref="SqlServerRoleDescriptor"/> to check.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        /// <returns>Returns true, if the <see cref="masterDatabaseDescriptor"/> has the expected <see cref="SqlServerRoleDescriptor"/>, false otherwise.</returns>
        public static async Task<bool> DoesDescriptorUserHaveSqlServerRoleAsync(
            this DatabaseDescriptor masterDatabaseDescriptor,
            SqlServerRoleDescriptor expectedServerRoleDescriptor,
            CancellationToken cancellationToken)
        {
            // The Windows integrated user name is taken from the descriptor's connection string,
            // so this checks the identity that the connection itself runs as.
            var integratedUserName = masterDatabaseDescriptor.ConnectionString.ExtractWindowsIntegratedUsername();
            // The nullable result is folded with ?? false, so "no server" and "login not found"
            // both report false here.
            return await DoesUserHaveSqlServerRoleAsync(
                masterDatabaseDescriptor,
                integratedUserName,
                expectedServerRoleDescriptor,
                cancellationToken).ConfigureAwait(false) ?? false;
        }

        /// <summary>
        ///     Executes the specified <see cref="sqlScriptFileFullName" />.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of a database connection that has the <see cref="ConnectionString.Server" /> field set</param>
        /// <param name="sqlScriptFileFullName">The SQL script to execute.</param>
        /// <param name="logFileFullName">The path to a file, where the output of the script execution should be written to.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        public static async Task ExecuteSqlScriptAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string sqlScriptFileFullName,
            string logFileFullName,
            string dataSource,
            string databaseName,
            CancellationToken cancellationToken)
        {
            // The loop runs at most once and acts as a guard. Its only job is to let break exit
            // early.
            while (true)
            {
                // The script runs only when the descriptor, log file, data source and database
                // name are all non-null. If any is null, the method returns without doing anything
                // and throws nothing. The script path itself is not checked here.
                if (masterDatabaseDescriptor != null)
                {
                    if (logFileFullName != null)
                    {
                        if (dataSource != null)
                        {
                            if (databaseName == null)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }

                // The timeout is one hour expressed in seconds: 1 × 3600 = 3600.
                var timeout = Convert.ToInt32(TimeSpan.FromHours(1).TotalSeconds);

                // The statements are extracted from the script file before any connection is made,
                // so a script that cannot be read fails before anything runs.
                var statements = await ExtractSqlStatementsAsync(sqlScriptFileFullName).ConfigureAwait(false);
                // The executor targets the given data source and database, but borrows the user
                // name and password from the master descriptor's connection string.
                var sqlDbExecutor = new SqlDatabaseExecutor(
                    databaseName,
                    dataSource,
                    masterDatabaseDescriptor.ConnectionString.UserName,
                    masterDatabaseDescriptor.ConnectionString.Password,
                    timeout);

                // Wrapping the executor sends its output to logFileFullName while the statements
                // run.
                var loggingSqlDbExecutor = new LoggingSqlDbExecutor(sqlDbExecutor, logFileFullName);

                await loggingSqlDbExecutor.ExecuteStatementsAsync(statements, cancellationToken).ConfigureAwait(false);

                break;
            }
        }

        /// <summary>
        /// Retrieves the internal version number of the current database.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor of a database connection.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        /// <returns>Returns the number of the version.</returns>
        public static Task<int> GetInternalDatabaseVersionAsync(
            DatabaseDescriptor databaseDescriptor,
            CancellationToken cancellationToken)
        {
            // The descriptor is validated before its Database property is read below.
            databaseDescriptor.Assert();
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            // The name must not be blank, because DATABASEPROPERTYEX is queried for exactly that
            // database.
            Assertion.NotNullOrWhiteSpace(databaseDescriptor.Database, $"{nameof(databaseDescriptor)}.{nameof(DatabaseDescriptor.Database)}");
            // SMO's MakeSqlString turns the name into a quoted T-SQL string literal, which lets it
            // be placed directly into the SELECT text.
            var escapedDatabaseName = SqlSmoObject.MakeSqlString(databaseDescriptor.Database);

            var sql = $"SELECT DATABASEPROPERTYEX({escapedDatabaseName}, 'Version') as Version;";

            var database = new Database<SqlConnection, SqlCommand>();
            // This uses the descriptor's built connection string rather than its raw
            // ConnectionString, unlike the role and login queries. The integer result is returned
            // as the task.
            return database.RetrieveValueAsync<SqlParameter, int>(databaseDescriptor.BuildConnectionString(), sql, cancellationToken);
        }

        /// <summary>
        /// Get the name of the default SQL Server instance.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of a database connection that has the <see cref="ConnectionString.Server"/> field set</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        /// <returns>Returns the name of the default SQL Server instance.</returns>
        public static Task<string> GetServerInstanceNameAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert();
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            // @@SERVICENAME is the service name of the SQL Server instance the connection reaches.
            const string Sql = @"SELECT @@SERVICENAME;";
            var database = new Database<SqlConnection, SqlCommand>();
            return database.RetrieveValueAsync<SqlParameter, string>(masterDatabaseDescriptor.BuildConnectionString(), Sql, cancellationToken);
        }

        /// <summary>
        /// Attempts to put a database in single user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of a database connection that has the <see cref="ConnectionString.Server" /> field set</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        public static async Task SetToSingleUserModeAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            CancellationToken cancellationToken)
        {
            // The guards reject a blank database name before it is placed into ALTER DATABASE.
            masterDatabaseDescriptor.Assert();
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            // WITH ROLLBACK IMMEDIATE rolls back open transactions of other connections and
            // disconnects them, so switching to single-user mode does not wait on them.
            const string Format = @"
USE [master];
GO
ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
GO";

            // Closing brackets in the name are doubled so it stays inside the [ ] delimiters; for
            // example, a]b becomes [a]]b].
            var sql = string.Format(Format, EscapeIdentifier(databaseName));

            await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Attempts to put a database in multi user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of a database connection that has the <see cref="ConnectionString.Server" /> field set</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="cancellationToken">Supports cancellation.</param>
        public static async Task SetToMultiUserModeAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert();
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            // Unlike the single-user switch, this statement has no ROLLBACK clause.
            const string Format = @"
USE [master];
GO
ALTER DATABASE [{0}] SET MULTI_USER;
GO";

            // The same bracket escaping is applied as in SetToSingleUserModeAsync.
            var sql = string.Format(Format, EscapeIdentifier(databaseName));

            await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
        }

        private static async Task<string> DoTryGetLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            var result = default(string);
            // Windows logins are also matched through a domain-based pattern, because their stored
            // names can differ from the account name the caller gives.
            var loginNameIsWindowsLogin = IsWindowsLogin(loginName);

            var escapedName = GetEscapedPatternForCommandEscape(loginName);
            // For Windows logins the query accepts either the escaped exact name or the value from
            // CreateAccountNameLikePattern. If the name was classed as Windows but has no
            // backslash, building that value throws ArgumentException.
            var sql = loginNameIsWindowsLogin
                ? $"SELECT Name FROM sys.syslogins WHERE name IN ('{escapedName}', '{ CreateAccountNameLikePattern(loginName) }')"
                : $"SELECT Name FROM sys.syslogins WHERE name = '{escapedName}'";

            var database = new Database<SqlConnection, SqlCommand>();
            // Only the first row is read. When both IN values match, which of the two is returned
            // depends on the order the server returns rows.
            var record = await database.RetrieveFirstRecordAsync<SqlParameter>(
                masterDatabaseDescriptor.ConnectionString,
                sql,
                cancellationToken).ConfigureAwait(false);

            if (record != null)
            {
                result = record.GetValueAs<string>("Name");
            }

            return result;
        }

        /// <summary>
        /// This takes the domain part before the first backslash and formats it as "{domain}\_%".
        /// For example, CORP\alice gives CORP\_% before command escaping.
        /// </summary>
        private static string CreateAccountNameLikePattern(string accountName)
        {
            const char DirectorySeparatorChar = '\\';

            Assertion.NotNullOrWhiteSpace(accountName, nameof(accountName));

            var index = accountName.IndexOf(DirectorySeparatorChar);
            // The throw expression makes a missing backslash an ArgumentException instead of a
            // Substring failure.
            var domain = index >= 0
                ? accountName.Substring(0, index)
                : throw new ArgumentException($"No directory separator found in account name '{accountName}'");
            const string Pattern = @"{0}\_%";

            var result = string.Format(Pattern, domain);
            return GetEscapedPatternForCommandEscape(result);
        }

        private static async Task<string> DoTryGetUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            var result = default(string);

            // This classification uses only the IsWindowsLogin and IsWindowsAccount extensions. It
            // does not use the private IsWindowsLogin, which also treats
            // Path.DirectorySeparatorChar as a Windows marker.
            var userNameIsWindowsLogin = userName.IsWindowsLogin() || userName.IsWindowsAccount();

            var escapedName = GetEscapedPatternForCommandEscape(userName);
            var sql = userNameIsWindowsLogin
                ? $"SELECT Name, CreateDate, UpdateDate FROM sys.sysusers WHERE name IN ('{escapedName}', '{CreateAccountNameLikePattern(userName)}')"
                : $"SELECT Name, CreateDate, UpdateDate FROM sys.sysusers WHERE name = '{escapedName}'";

            var masterConnectionString = masterDatabaseDescriptor.ConnectionString;
            // sys.sysusers is specific to each database, so the query runs on a copy of the master
            // connection string pointed at databaseName with the same credentials.
            var userConnectionString = masterConnectionString.CloneForDifferentSecurity(databaseName, masterConnectionString.UserName, masterConnectionString.Password);
            var database = new Database<SqlConnection, SqlCommand>();
            
            var record = await database.RetrieveFirstRecordAsync<SqlParameter>(
                userConnectionString,
                sql,
                cancellationToken).ConfigureAwait(false);

            if (record != null)
            {
                result = record.GetValueAs<string>("Name");
            }

            return result;
        }

        private static async Task DoCreateLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password, CancellationToken cancellationToken)
        {
            // The kind of login decides whether a Windows clause or a SQL password clause is used.
            var loginNameIsWindowsLogin = IsWindowsLogin(loginName);

            const string FormatLogin =
                "use [master];\nCREATE LOGIN [{0}] {1}\r\nGO";

            var quotedLoginName = EscapeIdentifier(loginName);

            // Windows logins are created FROM WINDOWS without a password. SQL logins get the
            // escaped password with expiration and policy checks turned off. Both default to the
            // master database and English.
            var passwordClause = loginNameIsWindowsLogin
                ? $"FROM windows WITH DEFAULT_DATABASE = [master], DEFAULT_LANGUAGE = [English]"
                : $"WITH PASSWORD = N'{GetEscapedPatternForCommandEscape(password)}', DEFAULT_DATABASE = [master], DEFAULT_LANGUAGE = [English], CHECK_EXPIRATION = OFF, CHECK_POLICY = OFF";

            // {0} takes the bracket-escaped login name and {1} takes the clause chosen above.
            var sql = string.Format(FormatLogin, quotedLoginName, passwordClause);

            await ExecuteSqlAsync(
                masterDatabaseDescriptor,
                sql,
                cancellationToken).ConfigureAwait(false);
        }

        private static async Task DoCreateUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            // The same quoted name fills both {0} places, so the new database user is mapped to a
            // login with exactly the same name.
            const string FormatAddUser = @"
            use [{1}];
            create user {0} for login {0}
            GO";

            // QuoteName with its default '[' gives a bracketed name such as [alice].
            var quotedUserName = userName.QuoteName();
            var sql = string.Format(FormatAddUser, quotedUserName, EscapeIdentifier(databaseName));

            await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
        }

        private static async Task DoDropLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            // The IF EXISTS guard turns the drop into a no-op when no login with that name exists.
            // The name is escaped as a literal for the check and as a bracketed identifier for the
            // DROP.
            var sql = $@"
use master;
IF EXISTS(Select * from sys.syslogins where name = '{EscapeLiteral(loginName)}')
    DROP LOGIN {QuoteName(loginName)}";

            await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
        }

        private static async Task DoDropUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            // SQL Server refuses to drop a user who still owns schemas, so the owned schemas are
            // looked up first.
            var schemaNames = await DoGetOwnedDbSchemasOfUserAsync(
                masterDatabaseDescriptor,
                databaseName,
                userName,
                cancellationToken).ConfigureAwait(false);

            // Ownership of each schema found is moved to dbo before the drop. An empty list
            // changes nothing.
            await DoResetDbSchemaOwnershipsAsync(
                masterDatabaseDescriptor,
                databaseName,
                cancellationToken,
                schemaNames.ToArray()).ConfigureAwait(false);

            var escapedDatabaseName = EscapeIdentifier(databaseName);
            var escapedUserName = EscapeLiteral(userName);

            var sql = $@"
use [{escapedDatabaseName}];
IF EXISTS(Select * from sys.sysusers where name = '{escapedUserName}')
    DROP USER {QuoteName(userName)}";

            // Any failure of the first drop attempt leads to one retry after all connections to
            // the database have been cut.
            try
            {
                await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Taking the database offline with ROLLBACK IMMEDIATE disconnects every session in
                // it. It is then brought straight back online.
                sql = $@"
use [master];
alter database [{escapedDatabaseName}] set offline with rollback immediate;
use [master];
alter database [{escapedDatabaseName}] set online";

                await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);

                sql = $@"
use [{escapedDatabaseName}];
IF EXISTS(Select * from sys.sysusers where name = '{escapedUserName}')
    DROP USER {QuoteName(userName)}";

                // This second drop is not guarded, so its failure propagates to the caller.
                await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
            }
        }

        private static async Task<ICollection<int>> DoGetActiveSessionsOfLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string loginName,
            CancellationToken cancellationToken)
        {
            var database = new Database<SqlConnection, SqlCommand>();

            // dm_exec_sessions lists the current sessions on the server. The login name is escaped
            // as a literal, for example O'Neil becomes O''Neil.
            var sql = $"SELECT session_id FROM sys.dm_exec_sessions WHERE login_name = '{EscapeLiteral(loginName)}'";
            var records = await database.RetrieveAllRecordsAsync<SqlParameter>(
                masterDatabaseDescriptor.ConnectionString,
                sql,
                cancellationToken).ConfigureAwait(false);

            // Each row's session_id is converted to int through SessionId and collected into a
            // list, which is empty when there are no sessions.
            return records.Select(SessionId).ToList();
        }

        private static async Task<ICollection<string>> DoGetOwnedDbSchemasOfUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            // The query switches to the target database first, because sys.schemas and
            // sys.sysusers only describe the database in use. It then joins schemas to users
            // through principal_id = uid.
            const string FormatGetSchemaNames =
                @"use [{0}];select s.name as schema_name
  from sys.schemas s
    inner join sys.sysusers u on u.uid = s.principal_id
  where u.name = '{1}'";

            var sql = string.Format(FormatGetSchemaNames, EscapeIdentifier(databaseName), EscapeLiteral(userName));

            var database = new Database<SqlConnection, SqlCommand>();
            var records = await database.RetrieveAllRecordsAsync<SqlParameter>(
                masterDatabaseDescriptor.ConnectionString,
                sql,
                cancellationToken).ConfigureAwait(false);

            // The result is materialized with ToList before it is returned, so the records are not
            // read again later.
            return records.Select(SchemaName).ToList();

            string SchemaName(IDataRecord record) => record["schema_name"].ToString();
        }

        private static async Task DoResetDbSchemaOwnershipsAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            CancellationToken cancellationToken,
            params string[] schemaNames)
        {

            // Each schema's owner is set to dbo. Both names are bracket-escaped.
            const string FormatAlterSchemaOwner =
                @"use [{0}];
                ALTER AUTHORIZATION ON SCHEMA::[{1}] TO dbo;";

            // Schemas are handled one at a time and awaited in order. The first failure stops the
            // loop and leaves any later schemas unchanged.
            foreach (var schemaName in schemaNames)
            {
                var sql = string.Format(FormatAlterSchemaOwner, EscapeIdentifier(databaseName), EscapeIdentifier(schemaName));
                await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
            }
        }

        private static async Task DoKillSessionsSwallowingAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string loginName,
            CancellationToken cancellationToken,
            params int[] sessions)
        {
            // Each session is killed in its own statement, so one failure does not skip the
            // others.
            foreach (var session in sessions)
            {
                try
                {
                    // The session id is an int, so it can be placed straight into KILL without
                    // escaping.
                    var sql = $"kill {session}";
                    await ExecuteSqlAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    // Intended.
                }
            }
        }

        /// <summary>
        /// Any exception from writing the log is ignored, so a failure to log never fails the
        /// calling operation.
        /// </summary>
        private static async Task WriteLogSwallowingAsync(
            string logFileFullName,
            IEnumerable<string> logLines,
            CancellationToken cancellationToken)
        {
            try
            {
                await logFileFullName.WriteLogAsync(logLines, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                // Intended.
            }
        }

        private static bool IsWindowsLogin(string accountName)
        {
            return accountName.IsWindowsLogin() || accountName.IsWindowsAccount() || accountName.Contains(Path.DirectorySeparatorChar);
        }

        private static SqlServerDatabaseRoleNames DatabaseRoleNamesSelector(IDataRecord record)
        {
            // The "rolename" column is cast straight to string and converted with AsRoleNames.
            var value = (string)record["rolename"];
            return value.AsRoleNames();
        }

        private static string DatabaseNameSelector(IDataRecord x)
        {
            // The "DatabaseName" column is cast to string without a null check.
            var value = x["DatabaseName"];
            return (string)value;
        }

        private static int SessionId(IDataRecord record)
        {
            // The value is read through IConvertible, so any integer column type for session_id
            // converts to int. ToInt32 is given no format provider.
            var value = (IConvertible)record["session_id"];
            return value.ToInt32(null);
        }

        /// <summary>
        /// Closing brackets are doubled for use inside [ ] delimiters, and a null name stays null.
        /// </summary>
        private static string EscapeIdentifier(string name) => name?.Replace("]", "]]");

        /// <summary>
        /// Single quotes are doubled for use inside '…' literals, and a null value stays null.
        /// </summary>
        private static string EscapeLiteral(string value) => value?.Replace("'", "''");

        /// <summary>
        /// The name between delimiters, as T-SQL's QUOTENAME gives it: [a]]b] for a]b, or 'O''Neil' with a quote.
        /// </summary>
        private static string QuoteName(this string name, char quote = '[')
        {
            // For '[' the closing character is ']'; any other quote character closes with itself.
            // Only the closing character is doubled, so "a[b" becomes "[a[b]". A null name throws
            // NullReferenceException.
            var closing = quote == '[' ? ']' : quote;
            return quote + name.Replace(closing.ToString(), new string(closing, 2)) + closing;
        }
    }
}
