using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Advanced.Database;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

/// <summary>
/// Implements the operations that needs to be performed against a SQL Server to facilitate the schema management needs for SQL Server.
/// </summary>
public abstract partial class AsyncSqlServerDatabaseManagement
{
    /// <summary>
    /// Gets the database roles for the specified SQL Server database user.
    /// </summary>
    /// <param name="masterDatabaseDescriptor">Master Database Descriptor (MASTER) is required (make sure caller supplies the correct SQL Server credentials).</param>
    /// <param name="databaseName">The SQL Server database where the database role or roles are attached.  SQL Server login roles are not included in this query.</param>
    /// <param name="userName">The SQL Server database user to query roles for.  SQL Server login roles are not included in this query.</param>
    /// <param name="cancellationToken">Cancellation token provided to async methods of the underlying VelnoLin.Infrastructure.Advanced.Database functionality.  This isn't used at this time, but could be in the future.</param>
    public static async Task<ICollection<SqlServerDatabaseRoleNames>> GetUserDatabaseRolesAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken)
    {
        // Assert
        masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
        // The connection always opens on master, and the command switches to the target database
        // itself with USE. A non-master descriptor is rejected here before any SQL runs.
        Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), $"Master database descriptor is expected.");
        // Both names are required. A null, empty or whitespace name fails here rather than
        // producing an empty identifier or matching no principal.
        Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
        Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
        Assertion.NotNull(cancellationToken, nameof(cancellationToken));
        // The database name cannot be passed as a parameter, so it is bracket-quoted and any
        // closing bracket is doubled. For example, "a]b" becomes [a]]b]. The user name, by
        // contrast, goes in as @UserName.
        var result = await new Database<SqlConnection, SqlCommand>()
            .QueryAsync(
                connectionString: masterDatabaseDescriptor.BuildConnectionString(),
                commandText: new System.Text.StringBuilder()
                .AppendLine($"USE [{databaseName.Replace("]", "]]")}];")
                .AppendLine("SELECT r.name as rolename ")
                .AppendLine("FROM sys.database_role_members rm")
                .AppendLine("JOIN sys.database_principals r")
                .AppendLine("ON rm.role_principal_id = r.principal_id")
                .AppendLine("JOIN sys.database_principals m")
                .AppendLine("ON rm.member_principal_id = m.principal_id")
                .AppendLine("WHERE m.name = @UserName;")
                .ToString(),
                createModelDelegate: record => ((string)record.GetValue(0)).AsRoleNames(),
                cancellationToken: cancellationToken,
                commandParameters: new SqlParameter
                {
                    ParameterName = "UserName",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 128,
                    Value = userName
                })
            .ConfigureAwait(false);
        // The query result is materialized into an array so callers get a fixed collection. A user
        // with no role memberships yields an empty array rather than null.
        return result.ToArray();
    }
    /// <summary>
    /// Sets the schemas in the default search path for the specified user.
    /// </summary>
    /// <param name="masterDatabaseDescriptor">Master Database Descriptor (MASTER) is required (make sure caller supplies the correct SQL Server credentials).</param>
    /// <param name="databaseName"></param>
    /// <param name="userName">User to set the search path for.</param>
    /// <param name="cancellationToken">Cancellation token provided to async methods of the underlying VelnoLin.Infrastructure.Advanced.Database functionality.  This isn't used at this time, but could be in the future.</param>
    /// <param name="schemaNames">Names of the schemas to set in the search path.</param>
    public static async Task BuildUserSearchPathAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken, params string[] schemaNames)
    {
        // Assert
        masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
        // As in the other methods, only a master descriptor is accepted, because the batch selects
        // its own database with USE.
        Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), $"Master database descriptor is expected.");
        Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
        Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
        Assertion.NotNull(cancellationToken, nameof(cancellationToken));
        // An empty schema list throws. A null array throws from Any() before the command is built.
        if (schemaNames.Any() == false)
            throw new ArgumentException("At least one role expected.");
        await new Database<SqlConnection, SqlCommand>()
            .ExecuteAsync<SqlParameter>(
                commandText: new StringBuilder()
                .AppendLine($"USE [{databaseName.Replace("]", "]]")}];")
                .AppendLine($"ALTER USER [{userName.Replace("]", "]]")}] WITH DEFAULT_SCHEMA = [{schemaNames[0].Replace("]", "]]")}];")
                .ToString(),
                connectionString: masterDatabaseDescriptor.BuildConnectionString(),
                cancellationToken: cancellationToken)
            .ConfigureAwait(false);
    }
    /// <summary>
    /// Sets the server database roles for the specified login.
    /// </summary>
    /// <param name="masterDatabaseDescriptor">Master Database Descriptor (MASTER) is required (make sure caller supplies the correct SQL Server credentials).</param>
    /// <param name="loginName">Name of the login to set the roles for.</param>
    /// <param name="cancellationToken">Cancellation token provided to async methods of the underlying VelnoLin.Infrastructure.Advanced.Database functionality.  This isn't used at this time, but could be in the future.</param>
    /// <param name="roles">Names of the database roles to set to the specified login.</param>
    public static async Task SetLoginRolesAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken, params SqlServerRoleDescriptor[] roles)
    {
        // Assert
        masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
        // Login roles are server-level, so the batch runs in master. This check keeps the
        // descriptor consistent with the USE [MASTER] line.
        Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
        Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
        Assertion.NotNull(cancellationToken, nameof(cancellationToken));
        // Throws ArgumentException if no role was specified.
        if (roles.Any() == false)
            throw new ArgumentException("At least one role expected.");
        // Build Command Builder for all of the role changes
        var builder = new System.Text.StringBuilder().AppendLine("USE [MASTER];");
        // The connection string is built once and reused for the single batch below.
        var masterDatabaseConnectionString = masterDatabaseDescriptor.BuildConnectionString();
        foreach (var role in roles)
        {
            // The login name is embedded as an N'' literal, so single quotes are doubled. For
            // example, O'Brien becomes O''Brien. The role name comes from the converter and is
            // inserted without escaping. Duplicate entries in roles produce repeated EXEC lines.
            builder.AppendLine($"EXEC sp_addsrvrolemember @loginame = N'{loginName.Replace("'", "''")}', @rolename = '{SqlServerRoleDescriptorConverter.ToSqlServerRoleName(role)}';");
        }
        // All role additions form one batch and are sent in a single round trip. If a statement
        // fails partway through, the additions that ran before it are not undone by this code.
        var bulkChangeCommandText = builder.ToString();
        // No parameters are passed, because every value is already inlined in the batch text.
        await new Database<SqlConnection, SqlCommand>().ExecuteAsync<SqlParameter>(masterDatabaseConnectionString, bulkChangeCommandText, cancellationToken).ConfigureAwait(false);
    }
}
