/*
 * Checks that the master database descriptor holds the SQL Server sysadmin role, then drops one
 * list of logins and re-creates another, returning one LoginModificationResult per login touched.
 * AdjustSqlServerLoginsAsync validates the request and runs the role check. Only after that does
 * it call DropSqlServerLogins and then ReCreateSqlServerLogins, both against the same master
 * descriptor and default database owner. All input comes from the request, and the only shared
 * static in use is the "Provisioning" logger. Cancellation is checked before every login, so a
 * cancelled run keeps whatever changes were already made.
 */
namespace VelnoLin.Business.Provisioning.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Validators;
    using VelnoLin.Tools.Extensions.Logging;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.SyntacticSugar;

    /// <summary>
    /// A collection of operations for granting or revoke SqlServer login permissions
    /// </summary>
    public abstract class SqlServerLoginAdjustmentOperations
    {
        #region Fields

        private static readonly List<string> _relatingDatabases = new List<string> { "SIDEXIS", "PDATA_SQLEXPRESS" };

        /// <summary>
        /// Shared by all calls; it logs each run of the role-check lambda with the descriptor's log
        /// message.
        /// </summary>
        private static readonly ILogger Logger = LoggerService.GetInstance().GetLogger("Provisioning");

        #endregion Fields

        #region Methods

        /// <summary>
        /// Verify the sysadmin role of the master db descriptor, then drop and re-create the sql server logins.
        /// </summary>
        /// <param name="sqlServerLoginAdjustment">The sql server login adjustment request.</param>
        /// <param name="cancellationToken">The observed cancellation token.</param>
        /// <returns>The login modification results of the drop and re-create steps.</returns>
        public static async Task<ICollection<LoginModificationResult>> AdjustSqlServerLoginsAsync(
            ISqlServerLoginAdjustment sqlServerLoginAdjustment, CancellationToken cancellationToken)
        {
            // Cancellation is checked and the request validated before anything else, so a
            // cancelled or invalid request never reaches the server.
            cancellationToken.ThrowIfCancellationRequested();
            SqlServerLoginAdjustmentValidation.Assert(sqlServerLoginAdjustment);
            
            DatabaseDescriptor masterDatabaseDescriptor = sqlServerLoginAdjustment.MasterDatabaseDescriptor;
            ICollection<LoginModificationResult> dropResult;

            try
            {
                // The role check is passed to Retry.ExecuteAsync with a 1000 ms delay and a count
                // of 15. A false result means the descriptor's user lacks sysadmin, which stops
                // the run before any login is dropped.
                bool sysadminRemoveAccess = await
                    Retry.ExecuteAsync(async () =>
                    {
                        Logger.Info($"Checking for Sql Server role 'SysAdmin' with:'{masterDatabaseDescriptor.ToLogMessage()}'.");
                        return await masterDatabaseDescriptor.DoesDescriptorUserHaveSqlServerRoleAsync(SqlServerRoleDescriptor.SysAdmin,
                            cancellationToken).ConfigureAwait(false);
                    },
                    TimeSpan.FromMilliseconds(1000), 15, cancellationToken).ConfigureAwait(false);

                if (sysadminRemoveAccess == false)
                {
                    throw new ProvisioningException($"The passed master database descriptor '{masterDatabaseDescriptor}' has insufficient permissions. Sysadmin role is required to perform sql server login adjustment step.");
                }
            }
            catch (AggregateException ex)
            {
                // A failure that surfaces as an AggregateException from the role check is
                // rewrapped as a ProvisioningException that keeps the original as its inner
                // exception. Callers then get the same exception type whether sysadmin was missing
                // or could not be determined.
                throw new ProvisioningException($"Could not determine if the master database descriptor '{masterDatabaseDescriptor}' has sufficient permissions. Sysadmin role is required to perform sql server login adjustment step.", ex);
            }

            cancellationToken.ThrowIfCancellationRequested();
            // Drops run before re-creates, so a login named in both lists is first removed and
            // then created afresh.
            dropResult = await DropSqlServerLogins(masterDatabaseDescriptor, sqlServerLoginAdjustment.DropSqlServerAccounts, sqlServerLoginAdjustment.DefaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
            ICollection<LoginModificationResult> addResult = await ReCreateSqlServerLogins(masterDatabaseDescriptor, sqlServerLoginAdjustment.ReCreateSqlServerAccounts, sqlServerLoginAdjustment.DefaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
            
            // Drop results come first: with two drops and three re-creates, the array holds five
            // entries, and the first two come from the drops.
            return dropResult.Concat(addResult).ToArray();
        }

        /// <summary>
        /// Re-creates each account in input order with its own password and the shared default
        /// database owner, collecting one result per account. An empty sequence yields an empty
        /// array.
        /// </summary>
        private static async Task<ICollection<LoginModificationResult>> ReCreateSqlServerLogins(DatabaseDescriptor masterDatabaseDescriptor, IEnumerable<SqlServerAccount> accounts, string defaultDatabaseOwner, CancellationToken cancellationToken)
        {
            List<LoginModificationResult> results = new List<LoginModificationResult>();

            foreach (SqlServerAccount account in accounts)
            {
                cancellationToken.ThrowIfCancellationRequested();
                LoginModificationResult createResult = await masterDatabaseDescriptor.ReCreateLoginForcedAsync(account.LoginName, account.Password, defaultDatabaseOwner, cancellationToken);
                results.Add(createResult);                

                // SysAdmin and Admin account types both receive the sysadmin server role after
                // creation, and other types get no extra role. The create result is already
                // recorded at this point, and the role grant adds no result of its own.
                if (account.SqlServerAccountType.In(SqlServerAccountType.SysAdmin, SqlServerAccountType.Admin))
                {
                    await
                        masterDatabaseDescriptor.AddRolesToLoginAsync(account.LoginName, cancellationToken,
                            SqlServerRoleDescriptor.SysAdmin).ConfigureAwait(false);
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Drops each named login through AsyncSqlServerDatabaseManagement.DropLoginForcedAsync on
        /// the master descriptor, passing the default database owner. It returns one result per
        /// name, in input order.
        /// </summary>
        private static async Task<ICollection<LoginModificationResult>> DropSqlServerLogins(DatabaseDescriptor masterDatabaseDescriptor, IEnumerable<string> dropSqlServerAccounts, string defaultDatabaseOwner, CancellationToken cancellationToken)
        {
            List<LoginModificationResult> results = new List<LoginModificationResult>();

            foreach (string account in dropSqlServerAccounts)
            {
                cancellationToken.ThrowIfCancellationRequested();
                LoginModificationResult dropLoginResult = await AsyncSqlServerDatabaseManagement.DropLoginForcedAsync(masterDatabaseDescriptor, account, defaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
                results.Add(dropLoginResult);
            }

            return results.ToArray();
        }
        #endregion Methods
    }
}
