using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Business.Provisioning.Operations;

/// <summary>
/// Provides operations for setting-up database provisioning.
/// </summary>
public abstract class SetupDatabaseOperations
{
    /// <summary>
    /// Asynchronously setup database based on database setup contract.
    /// </summary>
    /// <param name="setupDatabase">Contract of the database that will be set up.</param>
    /// <param name="cancellationToken">Cancellation token for task operation.</param>
    /// <returns>Collection of user modification results undergone during setup operation.</returns>
    public static async Task<IReadOnlyCollection<UserModificationResult>> SetupDatabaseAsync(
        ISetupDatabase setupDatabase, CancellationToken cancellationToken = default)
    {
        SetupDatabaseValidation.Assert(setupDatabase);

        // Cancellation is checked between every step, so a cancelled run stops at the next step
        // boundary; steps already completed are not undone.
        cancellationToken.ThrowIfCancellationRequested();

        // retrieve the master database descriptor
        var masterDescriptor = setupDatabase.MasterDatabaseDescriptor;

        // Assigned later from the drop step and combined with the setup results before returning.
        IReadOnlyCollection<UserModificationResult> userModificationResults = null;
        cancellationToken.ThrowIfCancellationRequested();

        // The instance check runs before any database is created or changed, so a descriptor that
        // resolves to another instance fails with ProvisioningException and leaves no side
        // effects.
        await EnsureExpectedInstanceAsync(masterDescriptor, cancellationToken).ConfigureAwait(false);

        // retrieve the database name
        string databaseName = setupDatabase.DatabaseName;

        // check if database exists, create if not
        bool databaseExists = await AsyncSqlServerDatabaseManagement.DoesDatabaseExistAsync(
            databaseDescriptor: masterDescriptor,
            databaseToVerify: databaseName,
            cancellationToken: cancellationToken).ConfigureAwait(false);

        cancellationToken.ThrowIfCancellationRequested();

        if (!databaseExists)
        {
            await AsyncSqlServerDatabaseManagement.CreateDatabaseAsync(
                masterDatabaseDescriptor: masterDescriptor,
                databaseName: databaseName,
                cancellationToken: cancellationToken).ConfigureAwait(false);
            // Collation is only set on a newly created database; an existing database keeps
            // whatever collation it already has.
            await AsyncSqlServerDatabaseManagement.SetCollationOfDatabaseAsync(
                    masterDatabaseDescriptor: masterDescriptor, 
                    databaseName: databaseName, 
                    collation: @"Latin1_General_CI_AS",
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);
        }

        cancellationToken.ThrowIfCancellationRequested();

        // assign a database owner login if specified
        await SetupDatabaseOwnerAsync(
            masterDatabaseDescriptor: masterDescriptor, 
            databaseName: databaseName, 
            setupDatabase.DatabaseOwnerLoginName, 
            cancellationToken: cancellationToken).ConfigureAwait(false);

        cancellationToken.ThrowIfCancellationRequested();

        // Dropping runs before recreation, so a name listed in both collections ends up recreated
        // with the requested roles rather than removed.
        userModificationResults = await DropDatabaseUsersAsync(
            masterDescriptor: masterDescriptor,
            databaseName: databaseName,
            userDropDescriptors: setupDatabase.UserDropDescriptors,
            cancellationToken: cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();

        var userSetupModificationResults = await SetupDatabaseUsersAsync(
            masterDescriptor: masterDescriptor,
            databaseName: databaseName,
            userAdjustmentDescriptors: setupDatabase.DatabaseUserAdjustmentDescriptors,
            cancellationToken: cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();

        // Drop results come before setup results, so a user both dropped and recreated appears
        // twice, first as dropped and then as recreated.
        return userModificationResults.Concat(userSetupModificationResults).ToArray();
    }

    /// <summary>
    /// Asynchronously proceed with users dropping.
    /// </summary>
    /// <param name="masterDescriptor">Master descriptor of the target SQL Server instance.</param>
    /// <param name="databaseName">The name of the database.</param>
    /// <param name="userDropDescriptors">The user names to drop.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The collection of results of modified users.</returns>
    private static async Task<IReadOnlyCollection<UserModificationResult>> DropDatabaseUsersAsync(
        DatabaseDescriptor masterDescriptor, 
        string databaseName, 
        IEnumerable<string> userDropDescriptors, 
        CancellationToken cancellationToken)
    {
        var userModificationResults = new List<UserModificationResult>();

        // Users are dropped one at a time in the given order, and a failure stops the loop, so the
        // results gathered so far are lost together with the exception.
        foreach (var userDropDescriptor in userDropDescriptors)
        {
            var userModificationResult = await AsyncSqlServerDatabaseManagement.DropUserForcedAsync(
                masterDatabaseDescriptor: masterDescriptor,
                databaseName: databaseName,
                userName: userDropDescriptor,
                cancellationToken: cancellationToken).ConfigureAwait(false);
            userModificationResults.Add(userModificationResult);
        }

        return userModificationResults;
    }

    /// <summary>
    /// Asynchronously proceed with users setup.
    /// </summary>
    /// <param name="masterDescriptor">Master descriptor of the target SQL Server instance.</param>
    /// <param name="databaseName">The name of the database.</param>
    /// <param name="userAdjustmentDescriptors">The user setup descriptors collection.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The collection of results of modified users.</returns>
    private static async Task<IReadOnlyCollection<UserModificationResult>> SetupDatabaseUsersAsync(
        DatabaseDescriptor masterDescriptor, 
        string databaseName,
        IEnumerable<SetupDatabaseUserDescriptor> userAdjustmentDescriptors,
        CancellationToken cancellationToken)
    {
        var userModificationResults = new List<UserModificationResult>();

        foreach (var userDescriptor in userAdjustmentDescriptors)
        {
            string userName = userDescriptor.UserName;

            // The user is recreated on every run, so roles and the default-database setting are
            // applied to a fresh user each time rather than merged with earlier grants.
            var userModificationResult = await AsyncSqlServerDatabaseManagement.ReCreateUserForcedAsync(
                masterDatabaseDescriptor: masterDescriptor,
                databaseName: databaseName,
                userName: userName,
                cancellationToken: cancellationToken).ConfigureAwait(false);
            userModificationResults.Add(userModificationResult);

            // The roles sequence is materialized once so that it is enumerated a single time for
            // both the emptiness check and the call.
            var roles = userDescriptor.DatabaseRoles.ToArray();
            // With no roles requested, no role call is made and the recreated user keeps only what
            // recreation gives it.
            if (roles.Any())
            {
                await AsyncSqlServerDatabaseManagement.AddRolesToDatabaseUserAsync(
                    masterDatabaseDescriptor: masterDescriptor,
                    databaseName: databaseName,
                    userName: userName,
                    cancellationToken: cancellationToken,
                    roleNames: roles).ConfigureAwait(false);
            }

            // When several descriptors set this flag, each call runs in order, so the last one for
            // a given login determines its default database.
            if (userDescriptor.IsDefaultDatabaseForLogin)
            {
                await AsyncSqlServerDatabaseManagement.SetDefaultDatabaseForLoginAsync(
                    masterDatabaseDescriptor: masterDescriptor,
                    databaseName: databaseName,
                    loginName: userName,
                    cancellationToken: cancellationToken).ConfigureAwait(false);
            }
        }

        return userModificationResults;
    }

    /// <summary>
    /// Ensure that instance behind the override database descriptor is expected one.
    /// </summary>
    /// <param name="masterDatabaseDescriptor">The override master database descriptor to MSSQL server instance.</param>
    /// <param name="cancellationToken">Cancellation token for task operation.</param>
    /// <returns>Instance of task operation awaiter.</returns>
    /// <exception cref="ProvisioningException">The specified override database descriptor is not for expected
    /// MSSQL instance.</exception>
    private static async Task EnsureExpectedInstanceAsync(DatabaseDescriptor masterDatabaseDescriptor,
        CancellationToken cancellationToken)
    {
        // A null descriptor skips the instance check entirely rather than failing.
        if (masterDatabaseDescriptor == null)
        {
            return;
        }

        // Ensure that db instance behind the override db descriptor is expected one.
        var (isExpectedInstance, instanceName, port, serverName, actualInstanceName) =
            await masterDatabaseDescriptor.CheckForIsExpectedInstanceAsync(cancellationToken).ConfigureAwait(false);

        // The message reports the actual instance name against the expected one on the same server
        // name, so a port or alias mismatch shows up as a differing instance part.
        if (!isExpectedInstance)
        {
            throw new ProvisioningException(
                string.Concat(
                    @"Creating database failed. The specified master database descriptor ",
                    string.Format(
                        @"'{0}' points on the '{1}\{2}' ",
                        masterDatabaseDescriptor,
                        serverName,
                        actualInstanceName),
                    @"instance. Expected instance '",
                    serverName,
                    @"\",
                    instanceName,
                    @"'."));
        }
    }

    /// <summary>
    /// Setup database owner login.
    /// </summary>
    /// <param name="masterDatabaseDescriptor">Master database descriptor.</param>
    /// <param name="databaseName">The name of the database.</param>
    /// <param name="databaseOwnerLoginName">The name of the database owner login.</param>
    /// <param name="cancellationToken">Cancellation token for task operation.</param>
    /// <returns>Instance of awaitable task.</returns>
    private static async Task SetupDatabaseOwnerAsync(
        [CanBeNull] DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string databaseOwnerLoginName,
        CancellationToken cancellationToken)
    {
        // assign a database owner login if specified
        if (!string.IsNullOrWhiteSpace(databaseOwnerLoginName))
        {
            // The current owner is read first so that an unchanged owner causes no write.
            string currentDbOwner = await AsyncSqlServerDatabaseManagement.TryGetDbOwnerAsync(
                    masterDatabaseDescriptor: masterDatabaseDescriptor,
                    databaseName: databaseName,
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);

            // Login names are compared case-insensitively, so an owner differing only in letter
            // case counts as already set and is left untouched.
            if (string.Equals(
                    currentDbOwner,
                    databaseOwnerLoginName,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            await AsyncSqlServerDatabaseManagement.SetDbOwnerAsync(
                    masterDatabaseDescriptor: masterDatabaseDescriptor,
                    databaseName: databaseName,
                    loginName: databaseOwnerLoginName,
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
