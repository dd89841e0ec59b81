#nullable enable

using VelnoLin.Exceptions.InfrastructureLayer.DatabaseManagement;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Sql;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Utilities;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer;


public abstract partial class AsyncSqlServerDatabaseManagement
{
    #region Login Creation & Deletion

    /// <returns>Result contains a token to the modification in case further queries on this are required.</returns>
    /// <remarks>If login already exists, it will be overwritten.</remarks>
    /// <remarks>If login currently has active sessions, they are killed before it is overwritten.</remarks>
    public static async Task<LoginModificationResult> CreateLoginAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        string password,
        string? defaultDatabaseOwner,
        CancellationToken cancellationToken)
    {
        // The lookup may return null, and null is the only signal that chooses between the Created
        // and Recreated paths below.
        var existingLogin = await DoTryGetLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);
        var result = new LoginModificationResult { LoginName = loginName };

        if (existingLogin is not null)
        {
            result.ModificationType = SqlAccountModificationType.Recreated;

            // Handle the back references of database owners of that login (such as the guest db)
            var databasesOwnedByLogin = await GetOwnedDatabasesOfLoginAsync(masterDatabaseDescriptor, existingLogin, cancellationToken)
                .ConfigureAwait(false);

            // Every owned database is handed to defaultDatabaseOwner before the login is dropped,
            // since a login that still owns a database cannot be removed. This runs once per owned
            // database; an empty list skips straight to the session check.
            foreach (var ownedDb in databasesOwnedByLogin)
            {
                await SetDbOwnerAsync(masterDatabaseDescriptor, ownedDb, defaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
            }

            result.ActiveSessionsOfLogin = await DoGetActiveSessionsOfLoginAsync(masterDatabaseDescriptor, existingLogin, cancellationToken)
                .ConfigureAwait(false);

            if (result.ActiveSessionsOfLogin.Any())
            {
                // Only the sessions counted just above are ended; a session that opens after the
                // count is not included and can still make the following drop fail.
                await DoKillSessionsSwallowingAsync(masterDatabaseDescriptor, existingLogin, cancellationToken, result.ActiveSessionsOfLogin.ToArray())
                    .ConfigureAwait(false);
            }

            // The old login is dropped before the new one is created, so between the two steps no
            // login of this name exists. If creation then fails, the old login and its sessions
            // are already gone.
            await DoDropLoginAsync(masterDatabaseDescriptor, existingLogin, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            result.ModificationType = SqlAccountModificationType.Created;
        }

        await DoCreateLoginAsync(masterDatabaseDescriptor, loginName, password, cancellationToken).ConfigureAwait(false);

        return result;
    }

    public static async Task<LoginModificationResult> CreateLoginWithKillAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        string password,
        string? defaultDatabaseOwner,
        CancellationToken cancellationToken,
        bool killActiveSessions = true)
    {
        LoginModificationResult? result = null;

        // Any exception from the first attempt is treated as blocking sessions, whatever its real
        // cause, so a failure for another reason also triggers a kill and a retry when killing is
        // allowed.
        try
        {
            result = await CreateLoginAsync(masterDatabaseDescriptor, loginName, password, defaultDatabaseOwner, cancellationToken)
                .ConfigureAwait(false);
        }
        catch
        {
            // Login already has active sessions, killing now so kids don't hold us at gun point
            if (killActiveSessions)
            {
                // This configuration object is filled but never attached to result, so a
                // successful retry reports the plain CreateLoginAsync result without the
                // killed-session count.
                var resultConfiguration = new CreateLoginWithKillActiveSessionsConfiguration();
                resultConfiguration.LoginKillable = true;
                resultConfiguration.SessionsKilled =
                    await KillActiveSessionsAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);

                // Trying again
                result = await CreateLoginAsync(masterDatabaseDescriptor, loginName, password, defaultDatabaseOwner, cancellationToken)
                    .ConfigureAwait(false);
            }
            else
            {
                // Only login with active sessions can't be deleted.
                // If killing is not allowed, we don't care; a failure while the login has no
                // active session has another cause and reaches the caller.
                if (!(await DoGetActiveSessionsOfLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false)).Any())
                {
                    throw;
                }

                result = new()
                {
                    LoginName = loginName,
                    ModificationType = SqlAccountModificationType.None,
                    Configuration = new()
                    {
                        LoginWithKillActiveSessions = new CreateLoginWithKillActiveSessionsConfiguration
                        {
                            LoginKillable = false,
                            SessionsKilled = 0
                        }
                    }
                };
            }
        }

        return result;
    }

    /// <returns>Result contains a token to the modification in case further queries on the said login are required.</returns>
    public static async Task<LoginModificationResult> DropLoginAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        CancellationToken cancellationToken)
        => await DoDropLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);

    /// <returns>Result contains a token to the modification in case further queries on the said login are required.</returns>
    public static async Task<LoginModificationResult?> DeleteLoginWithKillAsync(
        DatabaseDescriptor masterDatabase_sa_Descriptor,
        string loginName,
        CancellationToken cancellationToken)
    {
        LoginModificationResult? result = null;

        try
        {
            // If the first drop throws for any reason, sessions are ended and the drop is tried
            // once more. A second failure propagates to the caller.
            result = await DropLoginAsync(masterDatabase_sa_Descriptor, loginName, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // Login already has active sessions, killing now so kids don't hold us at gun point
            var resultConfiguration = new CreateLoginWithKillActiveSessionsConfiguration();
            resultConfiguration.LoginKillable = true;
            resultConfiguration.SessionsKilled =
                await KillActiveSessionsAsync(masterDatabase_sa_Descriptor, loginName, cancellationToken)
                    .ConfigureAwait(false);

            // Trying again
            result = await DropLoginAsync(masterDatabase_sa_Descriptor, loginName, cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    #endregion

    #region Role Handling

    public static async Task<SqlServerDatabaseRoleNames[]> GetUserRolesAsync(
        DatabaseDescriptor sa_masterDatabaseDescriptor,
        string loginName,
        DatabaseDescriptor masterDatabaseDescriptor,
        CancellationToken cancellationToken)
        => await DoGetUserRolesAsync(sa_masterDatabaseDescriptor, loginName, masterDatabaseDescriptor, cancellationToken)
            .ConfigureAwait(false);

    #endregion

    #region Login Modification

    public static async Task<string?> GetDefaultDatabaseAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        CancellationToken cancellationToken)
    {
        // DoGetLoginAsync is used instead of the Try variant, so this method relies on the login
        // existing; the default database it returns may be null.
        var login = await DoGetLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);
        return login.Configuration.DefaultDatabase;
    }

    #endregion

    #region Password Handling

    /// <returns>Result contains a token to the modification in case further queries on the said login are required.</returns>
    public static async Task<LoginModificationResult> ChangePasswordAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        string newPassword,
        CancellationToken cancellationToken)
        => await DoChangePasswordAsync(masterDatabaseDescriptor, loginName, newPassword, cancellationToken)
            .ConfigureAwait(false);

    /// <summary>
    /// NOTE: Only makes sense when executed by a SysAdmin or ServerAdmin.
    /// NOTE: Not allowed on sa itself.
    /// </summary>
    /// <returns>Result contains a token to the modification in case further queries on the said login are required.</returns>
    internal static async Task<LoginModificationResult> UnsafeResetPasswordAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string loginName,
        string password,
        CancellationToken cancellationToken)
        => await DoResetPasswordAsync(masterDatabaseDescriptor, loginName, password, cancellationToken).ConfigureAwait(false);

    #endregion

    #region Database Handling

    /// <summary>
    /// NOTE: Only makes sense when executed by a SysAdmin or ServerAdmin.
    /// </summary>
    public static async Task<DatabaseModificationResult> DeleteServerDatabaseAsync(
        DatabaseDescriptor masterDatabaseDescriptor,
        string databaseName,
        CancellationToken cancellationToken)
    {
        // Only a descriptor whose database is literally "master" is accepted, so a server-level
        // drop cannot be aimed through a user database connection. The comparison is
        // case-sensitive, so "Master" is rejected.
        if (masterDatabaseDescriptor.DatabaseName != "master")
            throw new InvalidOperationException($"Given descriptor is not a master database descriptor.");

        // A null, empty or whitespace name is rejected after the master check, so a bad descriptor
        // is reported first.
        Guard.IsNotNullOrWhitespace(databaseName, nameof(databaseName));

        try
        {
            // Every failure from the drop, including cancellation, is wrapped in
            // DatabaseDeletionException with the original kept as the inner exception.
            await DoUnsafeDropDatabaseAsync(masterDatabaseDescriptor, databaseName, cancellationToken).ConfigureAwait(false);
            return new() { DatabaseName = databaseName, ModificationType = SqlAccountModificationType.Deleted };
        }
        catch (Exception e)
        {
            throw new DatabaseDeletionException($"Could not delete database {databaseName}.", e);
        }
    }

    #endregion

    #region User Handling

    // NOTE: | LoginExists | UserExists =>
    // True        | True      => No-op
    // False        | True      => Remove user
    // True        | False    => Create user
    // False        | False    => Don't care, both are not in their respective collections (master.syslogins & sp_helpuser)
    // Therefore, we decide based on login existance entirely.
    // TIP: If login exists but user does not, then call `CreateUserForLoginAsync` -> Creates user for login

    /// <summary>
    /// Executes the statement "CREATE USER <paramref name="nameOfUserToCreate"/> FOR LOGIN <paramref name="nameOfLoginBehindUser"/>".
    /// </summary>
    public static async Task<UserModificationResult> CreateUserAsync(
        DatabaseDescriptor databaseDescriptor,
        string nameOfUserToCreate,
        string? nameOfLoginBehindUser,
        CancellationToken cancellationToken)
    {
        // The login is looked up under the user's name, not under nameOfLoginBehindUser. An
        // explicit login name passed by the caller always wins over the lookup.
        var login = await DoGetLoginAsync(databaseDescriptor, nameOfUserToCreate, cancellationToken).ConfigureAwait(false);
        var loginExists = login.LoginExists;

        // When nothing matches, the login name falls back to the user name; for example user
        // "app1" with no login given maps to login "app1".
        if (!loginExists)
            nameOfLoginBehindUser ??= nameOfUserToCreate;
        else
            nameOfLoginBehindUser ??= login.LoginName;

        await DoCreateUserAsync(databaseDescriptor, nameOfUserToCreate, nameOfLoginBehindUser, cancellationToken).ConfigureAwait(false);

        return new() { LoginName = nameOfUserToCreate, ModificationType = SqlAccountModificationType.Created };
    }

    /// <summary>
    /// Executes the statement "DROP USER <paramref name="nameUserToDrop"/>".
    /// </summary>
    public static async Task<UserModificationResult> DropUserAsync(
        DatabaseDescriptor databaseDescriptor,
        string nameUserToDrop,
        CancellationToken cancellationToken)
    {
        await DoDropUserAsync(databaseDescriptor, nameUserToDrop, cancellationToken).ConfigureAwait(false);
        return new() { LoginName = nameUserToDrop, ModificationType = SqlAccountModificationType.Deleted };
    }

    /// <summary>
    /// Executes the statement "EXEC sp_change_users_login 'UPDATE_ONE', '<paramref name="nameOfOrphanedUser"/>', '<paramref name="nameOfLoginBehindUser"/>'".
    /// </summary>
    public static async Task<UserModificationResult> CreateUserForLoginAsync(
        DatabaseDescriptor databaseDescriptor,
        string nameOfOrphanedUser,
        string? nameOfLoginBehindUser,
        CancellationToken cancellationToken)
    {
        // The same name resolution as CreateUserAsync applies: an explicit login name is used as
        // given, otherwise the found login's name or the orphaned user's own name.
        var login = await DoGetLoginAsync(databaseDescriptor, nameOfOrphanedUser, cancellationToken).ConfigureAwait(false);
        var loginExists = login.LoginExists;

        if (!loginExists)
            nameOfLoginBehindUser ??= nameOfOrphanedUser;
        else
            nameOfLoginBehindUser ??= login.LoginName;

        // The login name is passed before the user name here, which is the reverse of
        // DoCreateUserAsync, so take care when swapping one call for the other.
        await DoCreateLoginForUserAsync(databaseDescriptor, nameOfLoginBehindUser, nameOfOrphanedUser, cancellationToken);
        
        return new() { LoginName = nameOfOrphanedUser, ModificationType = SqlAccountModificationType.Created };
    }

    #endregion
}
