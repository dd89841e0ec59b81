/*
 * Drops a database user, first freeing any schemas it owns. It looks the user up, collects that
 * user's owned schemas, resets ownership of those schemas and then drops the user, all through
 * connections from the master descriptor. The order matters because SQL Server refuses to drop a
 * user that still owns schemas. The returned result records the user name, any owned schemas found
 * and whether a drop happened.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Adapters;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		public static async Task<UserModificationResult> DropUserAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken)
		{
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			DatabaseDescriptorExtensions.Assert(masterDatabaseDescriptor, DatabaseSystemName.SqlServer);
			Assertion.IsTrue(DatabaseDescriptorExtensions.IsMaster(masterDatabaseDescriptor), "Master database descriptor is expected.");
			Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
			Assertion.NotNullOrWhiteSpace(userName, nameof(userName));

			// Starts as None so the early return below reports that nothing changed.
			var result = new UserModificationResult
			{
				UserName = userName,
				ModificationType = SqlAccountModificationType.None
			};

			string ownerLogin = await DoTryGetUserAsync(masterDatabaseDescriptor, databaseName, userName, cancellationToken).ConfigureAwait(false);

			// If the lookup returns null, the call ends here with ModificationType None and
			// OwnedSchemas left unset.
			if (ownerLogin == null)
			{
				return result;
			}

			// The value returned by the lookup, not the caller's userName, is passed to the schema
			// query and to the drop.
			ICollection<string> dbSchemas = await DoGetOwnedDbSchemasOfUserAsync(masterDatabaseDescriptor, databaseName, ownerLogin, cancellationToken).ConfigureAwait(false);

			result.OwnedSchemas = dbSchemas;

			// Skips the reset step when the user owns no schemas.
			if (dbSchemas.Any())
			{
				await DoResetDbSchemaOwnershipsAsync(masterDatabaseDescriptor, databaseName, cancellationToken, dbSchemas.ToArray()).ConfigureAwait(false);
			}

			await DoDropUserAsync(masterDatabaseDescriptor, databaseName, ownerLogin, cancellationToken).ConfigureAwait(false);

			// Set only after the drop call completes; if any earlier step throws, no result is
			// returned.
			result.ModificationType = SqlAccountModificationType.Dropped;

			return result;
		}
	}
}
