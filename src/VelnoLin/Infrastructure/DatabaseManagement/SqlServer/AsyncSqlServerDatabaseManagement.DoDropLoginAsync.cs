using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    partial class AsyncSqlServerDatabaseManagement 
    {
        /// <summary>
        /// Hand the databases owned by this login over to the default owner, attempt to kill the sessions of this login, then drop the login. <br />
        /// <br />
        /// Reports if the login was dropped and which sessions of the login were found.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"></param>
        /// <param name="loginName"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="defaultDatabaseOwner"></param>
        /// <returns></returns>
        public static async Task<LoginModificationResult> DoDropLoginAsync(DatabaseDescriptor masterDatabaseDescriptor, string loginName, CancellationToken cancellationToken, string defaultDatabaseOwner)
        {
            // A missing login is not an error: the result says None and nothing is changed.
            var login = await DoTryGetLoginAsync(masterDatabaseDescriptor, loginName, cancellationToken).ConfigureAwait(false);

            LoginModificationResult result = new () { LoginName = loginName };

            if (login == null)
            {
                result.ModificationType = SqlAccountModificationType.None;
                return result;
            }

            // Ownership is moved before the drop, since a login that still owns databases cannot
            // be dropped.
            var ownedDatabases = await GetOwnedDatabasesOfLoginAsync(masterDatabaseDescriptor, login, cancellationToken).ConfigureAwait(false);
            foreach (var ownedDatabase in ownedDatabases)
            {
                await SetDbOwnerAsync(masterDatabaseDescriptor, ownedDatabase, defaultDatabaseOwner, cancellationToken).ConfigureAwait(false);
            }

            // The sessions are recorded in the result before killing, so the caller sees what was
            // found even though they are then ended.
            result.ActiveSessionsOfLogin = await DoGetActiveSessionsOfLoginAsync(masterDatabaseDescriptor, login, cancellationToken).ConfigureAwait(false);

            // An empty list skips the kill call entirely.
            if (result.ActiveSessionsOfLogin.Any())
            {
                // find & kill active sessions
                await DoKillSessionsSwallowingAsync(masterDatabaseDescriptor, login, cancellationToken, result.ActiveSessionsOfLogin.ToArray()).ConfigureAwait(false); // swallows exceptions on attempts to kill non-existent sessions.
            }

            // Runs even if some sessions survived the kill attempt; an error from the drop
            // propagates to the caller.
            await DoDropLoginAsync(masterDatabaseDescriptor, login, cancellationToken).ConfigureAwait(false);
            result.ModificationType = SqlAccountModificationType.Dropped;
            return result;
        }
    }
}
