/*
 * Drops a user's login once its database is gone, clearing sessions first, and reports the
 * outcome. The databases the user owns are looked up once, and that lookup decides the path. With
 * none, the database's sessions are killed up front: success marks the result dropped, and an
 * error message becomes an exception. The local function then kills sessions again. On an error it
 * sets the owner of the first owned database and records the user's active sessions; otherwise it
 * kills the user's sessions and drops the login. Any exception ends the method with the result
 * object as it stands.
 */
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
        /// Call this asynchronously after database has been dropped. Reports if credentials were dropped and what sessions prevent deleting the credentials.
        /// </summary>
        /// <param name="masterDatabaseDescriptor"></param>
        /// <param name="databaseName"></param>
        /// <param name="userName"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<UserModificationResult> DoDropUserAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken = default)
        {
            // One result object serves the early path, the local function and the catch block.
            UserModificationResult dependentContextsRemovedDisplayMsg = new();

            // Materialised to a list so the emptiness check and First() both read the same
            // snapshot instead of re-running the query.
            var ownedDatabases = (await GetOwnedDatabasesOfUser(masterDatabaseDescriptor, userName, databaseName, cancellationToken).ConfigureAwait(false)).ToList();

            try
            {
                if (!ownedDatabases.Any())
                {
                    // A null message means the kill succeeded; any message is rethrown so the
                    // catch below ends the method.
                    var billErrorMsg = await TryKillSessionsSwallowingAsync(masterDatabaseDescriptor, databaseName, cancellationToken).ConfigureAwait(false);
                    if (billErrorMsg == null)
                        dependentContextsRemovedDisplayMsg.ModificationType = SqlAccountModificationType.Dropped;
                    else throw new InvalidOperationException(billErrorMsg);
                }

                async Task<UserModificationResult> holdOnWeGotThis()
                {
                    UserModificationResult result = dependentContextsRemovedDisplayMsg;
                    result.UserName = userName;
                    result.ModificationType = SqlAccountModificationType.None;

                    // find & kill active sessions
                    var billErrorMsg = await TryKillSessionsSwallowingAsync(masterDatabaseDescriptor, databaseName, cancellationToken).ConfigureAwait(false);

                    if (billErrorMsg != null)
                    {
                        await SetDbOwnerAsync(masterDatabaseDescriptor, ownedDatabases.First(), userName, cancellationToken).ConfigureAwait(false);
                        // Session ids are cast element by element to int for the report.
                        result.ActiveSessionsOfUser = (await DoGetActiveSessionsOfUserAsync(masterDatabaseDescriptor, userName, cancellationToken).ConfigureAwait(false)).Cast<int>().ToList();
                        return result; // early exit, unable to kill associated sessions.
                    }

                    // drop login & error handling
                    await TryKillSessionsSwallowingAsync(masterDatabaseDescriptor, userName, cancellationToken).ConfigureAwait(false);

                    await DoDropLoginAsync(masterDatabaseDescriptor, userName, cancellationToken).ConfigureAwait(false);
                    result.ModificationType = SqlAccountModificationType.Dropped;

                    return result;
                }

                // The local function's own return value is not used; the caller gets the object
                // created at the start.
                await holdOnWeGotThis().ConfigureAwait(false);
                return dependentContextsRemovedDisplayMsg;
            }
            catch (Exception)
            {
                // Every exception is swallowed here, including the one raised for a failed kill
                // and cancellation, so the caller learns of a failure only through the fields
                // already set.
                return dependentContextsRemovedDisplayMsg;
            }
        }
    }
}
