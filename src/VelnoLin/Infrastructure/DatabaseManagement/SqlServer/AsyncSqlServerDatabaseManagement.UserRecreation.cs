/*
 * Makes sure a database user exists in a newly created form. If the named user is already in the
 * given database, ownership of the schemas it owns is reset, the user is dropped by its SID, and
 * it is then created again. Otherwise the user is simply created. The result records which case
 * happened and, for a recreation, the schemas that were owned.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    public abstract partial class AsyncSqlServerDatabaseManagement
    {
        public async Task<UserModificationResult> GetUserModificationResultAsync(
            DatabaseDescriptor masterDatabaseDescriptor,
            string databaseName,
            string userName,
            CancellationToken cancellationToken)
        {
            masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            // Every helper call below receives this master descriptor together with the target
            // database name.
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
            Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
            Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
            Assertion.NotNull(cancellationToken, nameof(cancellationToken));

            UserModificationResult result = new UserModificationResult { UserName = userName };
            // A null SID means the user is absent from that database; otherwise the SID identifies
            // it for the schema lookup and the drop.
            string userSid = await AsyncSqlServerDatabaseManagement.DoTryGetUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

            if (userSid == null)
            {
                result.ModificationType = SqlAccountModificationType.Created;
            }
            else
            {
                result.ModificationType = SqlAccountModificationType.Recreated;
                result.OwnedSchemas = await AsyncSqlServerDatabaseManagement.DoGetOwnedDbSchemasOfUserAsync(masterDatabaseDescriptor, databaseName, userSid, cancellationToken).ConfigureAwait(false);

                // SQL Server refuses to drop a user that still owns schemas, so ownership must be
                // reset before the drop.
                if (result.OwnedSchemas.Any())
                {
                    await AsyncSqlServerDatabaseManagement.DoResetDbSchemaOwnershipsAsync(
                                masterDatabaseDescriptor,
                                databaseName,
                                cancellationToken,
                                result.OwnedSchemas.ToArray()
                            ).ConfigureAwait(false);
                }

                await AsyncSqlServerDatabaseManagement.DoDropUserAsync(masterDatabaseDescriptor, databaseName, userSid, cancellationToken).ConfigureAwait(false);
            }

            // Runs in both branches, so the user always ends up freshly created, with any former
            // schema ownership left reset.
            await AsyncSqlServerDatabaseManagement.DoCreateUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

            return result;
        }
    }
}
