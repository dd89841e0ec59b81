using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// Provides async methods for managing database server objects in SQL Server.
    /// </summary>
    public static partial class AsyncSqlServerDatabaseManagement
    {

        /// <summary>
        /// Drops the login forcibly and creates it again.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="loginName">The name of the login.</param>
        /// <param name="password"><inheritdoc cref="CreateLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='password']"/></param>
        /// <param name="defaultDatabaseOwner">forwarded.</param>
        public static async Task<LoginModificationResult> ReCreateLoginForcedAsync(
            this DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password,
            string defaultDatabaseOwner, CancellationToken cancellationToken
            )
        {
            // The drop result is captured before the create, so the caller still learns whether
            // user mappings were removed even though the login now exists again.
            var resultCode = await DropLoginForcedAsync(masterDatabaseDescriptor, loginName, defaultDatabaseOwner, cancellationToken).ConfigureAwait(false);

            await CreateLoginAsync(masterDatabaseDescriptor, loginName, password, cancellationToken).ConfigureAwait(false);

            return resultCode;
        }

        /// <summary>
        /// Creates a database with the given name.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName">Name of the database.</param>
        public static async Task CreateDatabaseAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken
            )
        {
            // Closing brackets are doubled so a name such as a]b stays inside the [ ] quoting as
            // [a]]b].
            var query = $"CREATE DATABASE [{databaseName.Replace("]", "]]")}]";

            await ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtains the <a href="https://learn.microsoft.com/en-us/sql/t-sql/statements/collations-transact-sql?view=sql-server-ver16">Database Default Collation</a>.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <returns>The collation if any, otherwise null.</returns>
        public static async Task<string?> GetCollationAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken
            )
        {
            var sql = $"SELECT collation_name FROM sys.databases WHERE name = @databaseName";

            return (await ExecuteScalarAsync(masterDatabaseDescriptor, sql, cancellationToken, new SqlParameter("@databaseName", databaseName))
                .ConfigureAwait(false))?.ToString();
        }

        /// <summary>
        /// Sets the <a href="https://learn.microsoft.com/en-us/sql/t-sql/statements/collations-transact-sql?view=sql-server-ver16">Database Default Collation</a> of the specified DB.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="collation">If SQL Server instance default, <c>DATABASEPROPERTYEX(NAME, "Collation")</c> can be obtained to use it.</param>
        public static async Task SetCollationOfDatabaseAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string collation, CancellationToken cancellationToken
            )
        {
            const string collationLookup = "SELECT name FROM sys.fn_helpcollations() WHERE name = @collation";

            // Looking the name up in sys.fn_helpcollations checks it before use. Only the value
            // the server returns is spliced into the ALTER DATABASE text, not the caller's raw
            // string.
            var collationName = (await ExecuteScalarAsync(masterDatabaseDescriptor, collationLookup, cancellationToken, new SqlParameter("@collation", collation))
                .ConfigureAwait(false)) as string;

            // An unknown name throws ArgumentException, and no ALTER is sent.
            if (collationName is null)
            {
                throw new ArgumentException($"Unknown collation '{collation}'.", nameof(collation));
            }

            // COLLATE takes a bare name and not a bracketed identifier, so the validated server
            // value is inserted as it is.
            var query = $"ALTER DATABASE [{databaseName.Replace("]", "]]")}] COLLATE {collationName};";

            await ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a login for the database server. That is for all databases.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="loginName">Login name.</param>
        /// <param name="password">Password of the login.</param>
        /// <param name="cancellationToken">token for cancellation.</param>
        public static Task CreateLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password, CancellationToken cancellationToken)
        {
            // The login name is bracket-quoted with "]" doubled, and the password is placed in an
            // N'' literal with each single quote doubled.
            var query = $"CREATE LOGIN [{loginName.Replace("]", "]]")}] WITH PASSWORD = N'{password.Replace("'", "''")}'";

            return ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken);
        }

        /// <summary>Drops a login</summary>
        /// <param name="masterDatabaseDescriptor">
        /// <inheritdoc cref="ReCreateLoginForcedAsync(DatabaseDescriptor, string, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/>
        /// </param>
        /// <param name="loginName">
        /// <inheritdoc cref="ReCreateLoginForcedAsync(DatabaseDescriptor, string, string, string, CancellationToken)" path="/param[@name='loginName']"/>
        /// </param>
        public static Task DropLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken)
        {
            return ExecuteNonQueryAsync(masterDatabaseDescriptor, $"DROP LOGIN [{loginName.Replace("]", "]]")}]", cancellationToken);
        }

        /// <summary>
        /// <inheritdoc cref="DropLoginAsync(DatabaseDescriptor, string, CancellationToken)"/>
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="DropLoginAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="loginName"><inheritdoc cref="DropLoginAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='loginName']"/></param>
        /// <param name="defaultDatabaseOwner">owner of the <c>master</c> database.</param>
        public static async Task<LoginModificationResult> DropLoginForcedAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string loginName,
            string defaultDatabaseOwner, CancellationToken cancellationToken
            )
        {
            // The default database is moved to master first, so the login no longer points at a
            // database whose owner or users are changed below.
            await SetDefaultDatabaseForLoginAsync(masterDatabaseDescriptor, "master", loginName, cancellationToken).ConfigureAwait(false);

            var databases = await GetOwnedDatabasesOfLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken);

            // Ownership of every owned database is handed to defaultDatabaseOwner before the user
            // mappings and the login are dropped.
            foreach (var database in databases)
            {
                await SetDbOwnerAsync(masterDatabaseDescriptor, database, defaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
            }

            var resultCode = LoginModificationResult.None;

            // Every user database the connection can access is scanned for a mapped user, whether
            // the login owned it or not. resultCode reports UserMappingRemoved if at least one
            // mapping was dropped.
            foreach (var db in await GetAccessibleUserDatabasesAsync(masterDatabaseDescriptor, cancellationToken).ConfigureAwait(false))
            {
                var mappedName = await UserExistsAsync(masterDatabaseDescriptor, db, loginName, cancellationToken);

                if (mappedName is not null)
                {
                    await DropUserForcedAsync(masterDatabaseDescriptor, db, mappedName, cancellationToken).ConfigureAwait(false);

                    resultCode = LoginModificationResult.UserMappingRemoved;
                }
            }

            // The login is dropped last, after ownership and user mappings have been moved off it.
            await DropLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);

            return resultCode;
        }

        /// <summary>
        /// Looks up a login of the database server.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="DropLoginAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <returns>The login name if it is a user, otherwise <c>null</c>.</returns>
        public static Task<string?> TryGetLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string login, CancellationToken cancellationToken
            ) => DoTryGetLoginAsync(masterDatabaseDescriptor, login, cancellationToken);

        /// <summary>
        /// Drops the user forcibly and creates it again.
        /// </summary>
        /// <returns><inheritdoc cref="DropUserForcedAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/returns"/></returns>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName">
        /// <inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='userName']"/>
        /// This name can be obtained using <see cref="TryGetLoginAsync(DatabaseDescriptor, string, CancellationToken)" />.
        /// </param>
        public static async Task<UserModificationResult> ReCreateUserForcedAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            )
        {
            // The drop and the create run as separate batches. If the create fails, the user stays
            // dropped.
            var dropResult = await DropUserForcedAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

            await CreateUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

            return dropResult;
        }

        /// <summary>
        /// <inheritdoc cref="DropUserAsync(DatabaseDescriptor, string, string, CancellationToken)"/>
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName">
        /// <inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='userName']"/>
        /// This name can be obtained using <see cref="TryGetLoginAsync(DatabaseDescriptor, string, CancellationToken)" />.
        /// </param>
        /// <returns>The result of the operation.</returns>
        /// <exception cref="SqlException" />
        public static async Task<UserModificationResult> DropUserForcedAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            )
        {
            int? revocableRoleResult = null;

            #region sql definition

            // The batch counts the server role memberships of the login that maps to @UserName and
            // sets @RoleOwner when any exist. It relies on @UserName, @MemberPrincipalId,
            // @RoleOwner, @RevocableRolesCount and @ForciblyDropReturnValue being declared by the
            // statement placed before it in the same batch.
            const string dropUserForceAll = @"
DECLARE @ExecStr NVARCHAR(10) = '';


-- BEGIN ---------- Reject on Login Role Owner
IF EXISTS (SELECT TOP 1 [role_principal_id] FROM sys.server_role_members WHERE member_principal_id = @MemberPrincipalId)
SET @RoleOwner = @UserName;

EXEC sp_executesql N'SELECT @Count0 = COUNT(*) FROM sys.server_role_members WHERE member_principal_id = @MemberPrincipalId'
                , N'@MemberPrincipalId int, @Count0 int OUTPUT'
                , @MemberPrincipalId = @MemberPrincipalId, @Count0 = @RevocableRolesCount OUTPUT

IF @RevocableRolesCount = 0 BEGIN
    SET @ForciblyDropReturnValue = 1;
END

exit_forcibly_drop_login_depedee_roles:
";

            #endregion sql definition

            var escapedUserName = userName.Replace("'", "''");

            // Order matters: the DECLARE must come first so the variables exist for the batch, and
            // the final SELECT must come last so its first column becomes the scalar result read
            // below.
            var commands = new string[]
            {
                $"DECLARE @UserName sysname = N'{escapedUserName}', @MemberPrincipalId int = SUSER_ID(N'{escapedUserName}'), @RoleOwner sysname, @RevocableRolesCount int, @ForciblyDropReturnValue int;",
                dropUserForceAll,
                "SELECT @RevocableRolesCount AS revocableRolesCount, @RoleOwner AS roleOwner;",
            };

            // USE switches the connection to the target database for this one batch, so every
            // statement after it runs in that database.
            var query = $"USE [{databaseName.Replace("]", "]]")}];{Environment.NewLine}{string.Join(Environment.NewLine, commands)}";

            try
            {
                // ExecuteScalar returns only the first column of the first row, here
                // revocableRolesCount. The "as int?" cast gives null when the value is DBNull or
                // not an int.
                revocableRoleResult =
                    await ExecuteScalarAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false) as int?;

                await DropUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

            }
            catch (SqlException exc)
            {
                // SQL error 15459 triggers a second forced drop run against the name "dbo" in the
                // same database. On 15138 (the user owns a schema) the user's schemas are handed to
                // dbo and the drop is tried once more; a second failure propagates. Any other SQL
                // error is rethrown. On either handled number the role-count result keeps whatever
                // was read before the failure, or stays null.
                if (exc.Number == 15459) await DropUserForcedAsync(masterDatabaseDescriptor, databaseName, "dbo", cancellationToken);
                else if (exc.Number == 15138)
                {
                    await ResetDbSchemaOwnershipsAsync(masterDatabaseDescriptor, databaseName, cancellationToken, (await GetOwnedDbSchemasOfUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false)).ToArray()).ConfigureAwait(false);
                    await DropUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);
                }
                else throw;
            }

            // A null count compares as false, so a missing count gives None. For example, a count
            // of 2 gives RoleRejected and a count of 0 gives None.
            return revocableRoleResult > 0 ? UserModificationResult.RoleRejected : UserModificationResult.None;
        }

        /// <summary>
        /// Creates a user in the database, mapped to the login with the same name.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName">Name of the user, which is also the name of the login it is mapped to.</param>
        /// <param name="cancellationToken">token for cancellation.</param>
        public static async Task CreateUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            )
        {
            var escapedUserName = userName.Replace("]", "]]");

            var query = $@"
USE [{databaseName.Replace("]", "]]")}];

CREATE USER [{escapedUserName}] FOR LOGIN [{escapedUserName}]
";

            await ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Drops a user of the database. Will fail if user still have database objects.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName"><inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='userName']"/></param>
        public static Task DropUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            )
        {
            var query = $@"USE [{databaseName.Replace("]", "]]")}];DROP USER [{userName.Replace("]", "]]")}];";

            return ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken);
        }

        /// <summary>
        /// <inheritdoc cref="TryGetUserAsync(DatabaseDescriptor, string, string, CancellationToken)"/>
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName">
        /// The login name to check if user exists for.
        /// </param>
        /// <returns><inheritdoc cref="TryGetUserAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/returns"/></returns>
        public static Task<string?> UserExistsAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            ) => DoTryGetUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken);

        /// <summary>
        /// <para>Grants role memberships to user for the given database.</para>
        /// </summary>
        /// <inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)"/>
        public static async Task AddRolesToDatabaseUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken,
            params SqlServerDatabaseRoleNames[] roleNames
            )
        {
            // Roles are added one at a time, in the order given, each in its own batch. An empty
            // array sends nothing.
            foreach (var roleName in roleNames) await AddRoleAsync(masterDatabaseDescriptor, databaseName, userName, roleName.ToSqlServerRoleName(), cancellationToken);

            static string AddRoleCommandGenerator(string databaseName, string userName, string roleName) =>
                $"USE [{databaseName.Replace("]", "]]")}]; exec sp_addrolemember @rolename=N'{roleName}', @membername=N'{userName.Replace("'", "''")}';";

            static Task? AddRoleAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName,
                string roleName, CancellationToken cancellationToken)
            {
                var query = AddRoleCommandGenerator(databaseName, userName, roleName);

                return ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken);
            }
        }

        /// <summary>
        /// Adds the login to the server roles.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">
        /// <inheritdoc cref="CreateLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/>
        /// </param>
        /// <param name="loginName">
        /// <inheritdoc cref="CreateLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='loginName']"/>
        /// </param>
        /// <param name="cancellationToken">token for cancellation.</param>
        /// <param name="roles">Roles to assign.</param>
        public static async Task AddRolesToLoginAsync(
            this DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken,
            params SqlServerRoleDescriptor[] roles
            )
        {
            foreach (var role in roles)
            {
                // Server-defined roles go through sp_addsrvrolemember, which takes the login as a
                // string literal, so single quotes are doubled. Other roles use ALTER SERVER ROLE,
                // where the login is a bracketed identifier, so "]" is doubled. The role's
                // LocalName is inserted as it is in both forms.
                var command = role.IsServerDefinedRole() switch
                {
                    true => "sp_addsrvrolemember @loginame=N'{0}', @rolename=N'{1}';",
                    false => "ALTER SERVER ROLE {1} ADD MEMBER [{0}];"
                };

                command = string.Format(command, role.IsServerDefinedRole() ? loginName.Replace("'", "''") : loginName.Replace("]", "]]"), role.ToSqlServerRoleName());

                await ExecuteScalarAsync(masterDatabaseDescriptor, command, cancellationToken);
            }
        }

        /// <summary>
        /// <para>Gets roles that user has been granted to.</para>
        /// </summary>
        /// <inheritdoc cref="CreateUserAsync(DatabaseDescriptor, string, string, CancellationToken)" />
        /// <returns>Roles of the user.</returns>
        public static async Task<ICollection<SqlServerDatabaseRoleNames>> GetUserRolesAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            )
        {
            #region sql definition

            // The {0} placeholders take the escaped database name, so the catalog views of that
            // database are read from the master connection. The user name goes in as a parameter.
            const string sql = "select r.name as roleName from [{0}].sys.database_role_members as m join [{0}].sys.database_principals as r on m.role_principal_id = r.principal_id where member_principal_id = (select top 1 [principal_id] from [{0}].sys.[database_principals] where name = @userName) order by principal_id";

            #endregion

            var reader = await ExecuteReaderAsync(masterDatabaseDescriptor, string.Format(sql, databaseName.Replace("]", "]]")), cancellationToken, new SqlParameter("userName", userName));
            var list = new List<SqlServerDatabaseRoleNames>();

            using (reader)
            {
                while (reader.Read())
                {
                    // The SQL name (db_owner) is read without its underscore and case, as AsRoleNames
                    // reads it; role names that do not parse into SqlServerDatabaseRoleNames are
                    // skipped, so the list holds only enum-known roles, in principal_id order.
                    if (Enum.TryParse(reader.GetString(0).Replace("_", string.Empty), true, out SqlServerDatabaseRoleNames val)) list.Add(val);
                }
            }

            return list;
        }

        /// <summary>
        /// <inheritdoc cref="DoGetActiveSessionsOfLoginAsync(DatabaseDescriptor, string, CancellationToken)"/>
        /// </summary>
        public static Task<ICollection<int>> GetActiveSessionsOfLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken
            ) => DoGetActiveSessionsOfLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken);

        /// <summary>
        /// Kills sessions forcibly.
        /// </summary>
        public static Task KillSessionsSwallowingAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken,
            params int[]? sessions
            ) => DoKillSessionsSwallowingAsync(masterDatabaseDescriptor, loginName, cancellationToken, sessions);


        /// <summary>
        /// <inheritdoc cref="DoGetOwnedDbSchemasOfUserAsync(DatabaseDescriptor, string, string, CancellationToken)"/>
        /// </summary>
        public static Task<ICollection<string>> GetOwnedDbSchemasOfUserAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken
            ) => DoGetOwnedDbSchemasOfUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken);

        /// <summary>
        /// Confers ownership of schemas of a database to the user.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="userName">user name that will be owner of the schemas.</param>
        /// <param name="schemaNames">Schemas whose ownership is given to the user.
        /// If none are specified, the user is added to the <c>db_owner</c> role, which effectively makes it owner of all schemas.
        /// Read more on database roles from <a href="https://learn.microsoft.com/en-us/sql/relational-databases/security/authentication-access/database-level-roles">official documentation.</a>
        /// </param>
        public static async Task SetDbSchemaOwnershipAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken,
            params string[] schemaNames
            )
        {
            #region sql definition

            const string schemaAuthorizationSql = "USE [{0}]; ALTER AUTHORIZATION ON SCHEMA::[{1}] TO [{2}];";

            const string addDbOwnerSql = "USE [{0}]; ALTER ROLE [db_owner] ADD MEMBER [{1}];";

            #endregion

            // Ownership of the given schemas is reset before new ownership is granted, so the
            // grants start from the reset state.
            await ResetDbSchemaOwnershipsAsync(masterDatabaseDescriptor, databaseName, cancellationToken, schemaNames);

            var escapedDatabaseName = databaseName.Replace("]", "]]");
            var escapedUserName = userName.Replace("]", "]]");

            // With no schema names, the user is added to db_owner instead of receiving ownership
            // of individual schemas.
            if (schemaNames is null || schemaNames.Length == 0)
            {
                await ExecuteNonQueryAsync(masterDatabaseDescriptor, string.Format(addDbOwnerSql, escapedDatabaseName, escapedUserName), cancellationToken).ConfigureAwait(false);

                return;
            }

            foreach (var schemaName in schemaNames)
            {
                var query = string.Format(schemaAuthorizationSql, escapedDatabaseName, schemaName.Replace("]", "]]"), escapedUserName);

                await ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sets the default database context for the login specified.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="ReCreateLoginForcedAsync(DatabaseDescriptor, string, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName">Name of the database to use as default.</param>
        /// <remarks>Also see: https://learn.microsoft.com/en-us/sql/t-sql/statements/alter-login-transact-sql?view=sql-server-2017#default-database--databasename-</remarks>
        public static async Task SetDefaultDatabaseForLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string loginName, CancellationToken cancellationToken
            )
        {
            var query = $@"ALTER LOGIN [{loginName.Replace("]", "]]")}] WITH DEFAULT_DATABASE = [{databaseName.Replace("]", "]]")}];";

            await ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the login name that owns the given database. Internally reads from <c>sys.database_principals</c>.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="SetDefaultDatabaseForLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <returns>Name of owner of database, or <c>null</c> if no such user name could be obtained.
        /// Note that returning null may as well not be an error, and no exception will be thrown (may change in the future).</returns>
        public static async Task<string?> TryGetDbOwnerAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken
            )
        {
            // WARN: here we do not use database_owner but sid. maybe we should.
            const string sql = @"SELECT [name] FROM [{0}].sys.database_principals as A WHERE sid = (SELECT [owner_sid] from sys.databases as B WHERE B.Name = @databaseName)";

            // Owner lookup matches the database's owner_sid against the principals inside that
            // database. The result is null when no principal there has that sid.
            return (string?)await ExecuteScalarAsync(masterDatabaseDescriptor, string.Format(sql, databaseName.Replace("]", "]]")), cancellationToken, new SqlParameter("databaseName", databaseName));
        }

        /// <summary>
        /// Returns a list of database names that are registered with the provided username from <c>sys.databases (Transact-SQL)</c> table.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="SetDefaultDatabaseForLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="loginName"><inheritdoc cref="CreateLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='loginName']"/></param>
        /// <returns>Database names ordered by Database ID (asc).</returns>
        public static async Task<IEnumerable<string>> GetOwnedDatabasesOfLoginAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken
            )
        {
            // Only databases whose owner_sid matches this login are listed, in ascending
            // database_id order. An unknown login gives an empty array.
            const string sql = "SELECT com.name FROM sys.databases AS com INNER JOIN master.sys.syslogins AS per ON com.owner_sid = per.sid WHERE per.name = @login ORDER BY database_id";

            static IEnumerable<string> ReadRows(IDataReader reader)
            {
                while (reader.Read())
                {
                    yield return reader.GetString(0);
                }
            }

            var reader = await ExecuteReaderAsync(masterDatabaseDescriptor, sql, cancellationToken, new SqlParameter("login", loginName));

            using (reader)
            {
                // ToArray reads every row while the reader is still inside the using block,
                // because the lazy iterator would fail after the reader is disposed.
                return ReadRows(reader).ToArray();
            }
        }

        /// <summary>
        /// Returns the names of the user databases (not master, tempdb, model or msdb) that the connection can access.
        /// </summary>
        /// <returns>Database names ordered by Database ID (asc).</returns>
        private static async Task<IEnumerable<string>> GetAccessibleUserDatabasesAsync(
            DatabaseDescriptor masterDatabaseDescriptor, CancellationToken cancellationToken
            )
        {
            const string sql = "SELECT name FROM sys.databases WHERE database_id > 4 AND HAS_DBACCESS(name) = 1 ORDER BY database_id";

            var names = new List<string>();

            using (var reader = await ExecuteReaderAsync(masterDatabaseDescriptor, sql, cancellationToken).ConfigureAwait(false))
            {
                while (reader.Read())
                {
                    names.Add(reader.GetString(0));
                }
            }

            return names;
        }

        /// <summary>
        /// Removes ownership by full access origin.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="ReCreateLoginForcedAsync(DatabaseDescriptor, string, string, string, CancellationToken)" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="schemaNames">the schemas to reset.</param>
        public static Task ResetDbSchemaOwnershipsAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, CancellationToken cancellationToken, string[] schemaNames
            ) => DoResetDbSchemaOwnershipsAsync(masterDatabaseDescriptor, databaseName, cancellationToken, schemaNames);

        /// <summary>
        /// Sets the owner of the database to the given login.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="SetDbSchemaOwnershipAsync(DatabaseDescriptor, string, string, CancellationToken, string[])" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="databaseName"><inheritdoc cref="CreateDatabaseAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='databaseName']"/></param>
        /// <param name="loginName">the new owner.</param>
        public static async Task SetDbOwnerAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string loginName, CancellationToken cancellationToken
            )
        {
            const string sql = "ALTER AUTHORIZATION ON database::[{0}] TO [{1}]";

            await ExecuteNonQueryAsync(masterDatabaseDescriptor, string.Format(sql, databaseName.Replace("]", "]]"), loginName.Replace("]", "]]")), cancellationToken);
        }

        /// <summary>
        /// Changes the password of a login.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"><inheritdoc cref="ExecuteScalarAsync(DatabaseDescriptor, string, CancellationToken, SqlParameter[])" path="/param[@name='masterDatabaseDescriptor']"/></param>
        /// <param name="loginName"><inheritdoc cref="DropLoginAsync(DatabaseDescriptor, string, CancellationToken)" path="/param[@name='loginName']"/></param>
        /// <param name="password"><inheritdoc cref="CreateLoginAsync(DatabaseDescriptor, string, string, CancellationToken)" path="/param[@name='password']"/></param>
        public static Task SetLoginPasswordAsync(
            DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password, CancellationToken cancellationToken
            )
        {
            var query = $"ALTER LOGIN [{loginName.Replace("]", "]]")}] WITH PASSWORD = N'{password.Replace("'", "''")}'";

            return ExecuteNonQueryAsync(masterDatabaseDescriptor, query, cancellationToken);
        }

        /// <summary>
        /// Checks if database with the name specified in the batabase server.
        /// </summary>
        /// <inheritdoc cref="DoesDatabaseTableExistAsync(VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor, string, System.Threading.CancellationToken)" path="/param[@name='databaseDescriptor']"/>
        /// <param name="databaseToVerify">The name of the database to search in master server.</param>
        /// <returns>A boolean indicating wheter the database exists.</returns>
        public static async Task<bool> DoesDatabaseExistAsync(
            DatabaseDescriptor databaseDescriptor, string databaseToVerify, CancellationToken cancellationToken
            )
        {
            const string sqlQuery = "select 1 from master.dbo.sysdatabases where name = @db_name";

            var existsRes = await ExecuteScalarAsync(databaseDescriptor, sqlQuery, cancellationToken, new SqlParameter("db_name", databaseToVerify)).ConfigureAwait(false);
            // A missing row gives null, so the check is true only when the select produced a
            // value.
            return existsRes is not null && existsRes is not DBNull;
        }

        /// <summary>
        /// Checks if database with the name specified in the database server can read tables, in general case.
        /// </summary>
        /// <param name="databaseDescriptor">Connection information for the SQL Server database.
        /// See also: <seealso cref="DatabaseDescriptor.ConnectionString"/> and <seealso cref="DatabaseDescriptor.SqlServerAuthenticationType"/>.</param>
        /// <param name="table">Name of the table in the <c>dbo</c> schema to read. If null, the migration history table is read.</param>
        /// <param name="cancellationToken"></param>
        public static async Task<bool> DoesDatabaseTableExistAsync(
            DatabaseDescriptor databaseDescriptor, string? table, CancellationToken cancellationToken
            )
        {
            // If the table exists but is empty, @@ROWCOUNT is 0 and a 0 row is returned, so the
            // result is false. A missing table raises a SQL error instead of returning false.
            var sqlQuery = table switch
            {
                null => "SELECT TOP 1 1 FROM [dbo].[__MigrationHistory]; IF @@ROWCOUNT = 0 SELECT 0;",
                not null => $"SELECT TOP 1 1 FROM [dbo].[{table.Replace("]", "]]")}]; IF @@ROWCOUNT = 0 SELECT 0;"
            };

            var dbQuery = await ExecuteScalarAsync(databaseDescriptor, sqlQuery, cancellationToken).ConfigureAwait(false);

            // Only an int equal to 1, meaning at least one row was read, counts as true.
            return dbQuery is int value && value == 1;
        }

        /// <summary>
        /// Executes SQL Scripts through database implementation.
        /// </summary>
        /// <param name="connectionString">The connection that will be scripted using the given SQL scripts.</param>
        /// <param name="sqlScriptContent">The actual script content read from a text file that has GO markers.</param>
        /// <returns>Returns a collection of error messages if any occur.</returns>
        public static async Task<IEnumerable<string>> ExecuteSqlScriptAsync(
            string connectionString, string sqlScriptContent, CancellationToken cancellationToken
            )
        {
            var logs = new List<string>();

            SqlConnection connection = new(connectionString);

            // The script is split into separate statements before the connection is opened, so
            // each statement runs as its own command.
            var statements = TransactSqlCommandSplitter.Parse(sqlScriptContent);

            await OpenDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);

            try
            {
                // A failing statement is logged and execution goes on with the next one.
                // Statements are not wrapped in a transaction, so earlier successes are kept.
                foreach (var statement in statements)
                {
                    try
                    {
                        SqlCommand cmd = new(statement, connection);
                        await cmd.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        logs.Add($"Success: {statement};{Environment.NewLine}");
                    }
                    catch (Exception ex)
                    {
                        // Newlines are flattened in the error entry so each failure stays on one
                        // log line. Success entries keep the statement as written.
                        logs.Add($"Error: {statement.Replace(Environment.NewLine, " ")}. Error Message is as follows: {ex.Message}{Environment.NewLine}");
                    }
                }
            }
            finally
            {
                // The connection is closed in finally, so it is closed even when cancellation or
                // the open loop throws.
                await CloseDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);

            }

            return logs;
        }

        /// <summary>
        /// <inheritdoc cref="ExecuteSqlScriptAsync(string, string, CancellationToken)"/>.
        /// Note that the files must be readable and reached by the process.
        /// </summary>
        /// <inheritdoc cref="ExecuteSqlScriptAsync(string, string, CancellationToken)"/>
        /// <param name="sqlScriptFileFullName">The path of the file to process. Should be a SQL file type.</param>
        public static async Task<IEnumerable<string>> ExecuteSQLScriptFileAsync(
            string connectionString, string sqlScriptFileFullName, CancellationToken cancellationToken
            )
        {
            var logs = new List<string>();

            SqlConnection connection = new(connectionString);

            // The file is read and split before the connection opens, so a read failure throws
            // without a connection being opened.
            var statements = TransactSqlCommandSplitter.ParseFile(sqlScriptFileFullName);

            await OpenDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);

            try
            {
                // This follows the same per-statement rule as ExecuteSqlScriptAsync: errors are
                // collected and the loop continues.
                foreach (var statement in statements)
                {
                    try
                    {
                        SqlCommand cmd = new(statement, connection);
                        _ = await cmd.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        logs.Add($"Success: {statement};{Environment.NewLine}");
                    }
                    catch (Exception ex)
                    {
                        logs.Add($"Error: {statement.Replace(Environment.NewLine, " ")}. Error Message is as follows: {ex.Message}{Environment.NewLine}");
                    }
                }
            }
            finally
            {
                await CloseDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);
            }

            return logs;
        }

        private static async Task<int> ExecuteNonQueryAsync(DatabaseDescriptor databaseDescriptor, string sql, CancellationToken cancellationToken, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            using (var command = CreateCommand(connection, sql, parameters))
            {
                await OpenDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);
                return await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        private static async Task<object> ExecuteScalarAsync(DatabaseDescriptor databaseDescriptor, string sql, CancellationToken cancellationToken, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            using (var command = CreateCommand(connection, sql, parameters))
            {
                await OpenDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);
                return await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The reader closes its connection when it is disposed.
        /// </summary>
        private static async Task<IDataReader> ExecuteReaderAsync(DatabaseDescriptor databaseDescriptor, string sql, CancellationToken cancellationToken, params SqlParameter[] parameters)
        {
            var connection = new SqlConnection(databaseDescriptor.BuildConnectionString());
            try
            {
                await OpenDatabaseConnectionAsync(connection, cancellationToken).ConfigureAwait(false);
                return await CreateCommand(connection, sql, parameters).ExecuteReaderAsync(CommandBehavior.CloseConnection, cancellationToken).ConfigureAwait(false);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static Task OpenDatabaseConnectionAsync(SqlConnection connection, CancellationToken cancellationToken) => connection.OpenAsync(cancellationToken);

        private static Task CloseDatabaseConnectionAsync(SqlConnection connection, CancellationToken cancellationToken)
        {
            connection.Close();
            return Task.CompletedTask;
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string sql, params SqlParameter[] parameters)
        {
            var command = new SqlCommand(sql, connection);
            command.Parameters.AddRange(parameters ?? Array.Empty<SqlParameter>());
            return command;
        }
    }
}
