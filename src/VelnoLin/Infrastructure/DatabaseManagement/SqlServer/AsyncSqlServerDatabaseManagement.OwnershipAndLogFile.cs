/*
 * Administers a SQL Server instance through its master database. One ChangeOwnershipAsync overload
 * issues KILL for each given session id, one statement per call. The other builds a single batch
 * that switches to a named database and gives each listed schema to a principal of the same name.
 * StoreLogFile writes log lines to a file on a thread-pool task, creating the file first when it
 * is absent. Both public methods check that the descriptor targets SQL Server master before
 * building a connection string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		public async Task ChangeOwnershipAsync(DatabaseDescriptor masterDatabaseDescriptor, 
											   string loginName, 
											   int[] sessions,
											   CancellationToken cancellationToken)
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
			Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			// An empty session array returns at once, so no connection is opened.
			if (!sessions.Any()) return;

			var masterDatabaseConnectionString = masterDatabaseDescriptor.BuildConnectionString();
			var database = new Database<SqlConnection, SqlCommand>();

			// Each KILL is awaited in turn, so a failing call stops the loop and later sessions
			// are not killed.
			foreach (var session in sessions)
			{
				var query =
					string.Format(
								  @"USE [master]; Kill {0};",
								  session);

				await database.ExecuteAsync<SqlParameter>(masterDatabaseConnectionString,
														  query,
														  cancellationToken).ConfigureAwait(false);
			}
		}

		public async Task ChangeOwnershipAsync(DatabaseDescriptor masterDatabaseDescriptor,
											   string databaseName, 
											   string[] schemaNames,
											   CancellationToken cancellationToken)
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");
			Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			// Unlike the session overload, an empty schema list throws here.
			if (!schemaNames.Any()) throw new ArgumentException("At least one schema name expected.");

			var masterDatabaseConnectionString = masterDatabaseDescriptor.BuildConnectionString();

			var queryBuilder = new StringBuilder();
			// Doubling a closing bracket keeps the name inside the quotes, so db]x becomes
			// [db]]x].
			_ = queryBuilder.AppendLine($@"USE [{databaseName.Replace("]", "]]")}];");

			for (var index = 0; index < schemaNames.Length; index++)
			{
				var schemaName = schemaNames[index]?.Replace("]", "]]");

				// For schema sales the batch gains ALTER AUTHORIZATION ON SCHEMA::[sales] TO
				// [sales]; appended with no line break.
				_ = queryBuilder.Append(
										string.Concat(
													  "ALTER AUTHORIZATION ON SCHEMA::[",
													  schemaName,
													  "] TO [",
													  schemaName,
													  "];"));
			}

			var query = queryBuilder.ToString();

			// The batch is sent in one call over the master connection string, and the leading USE
			// makes it run in the target database.
			await new Database<SqlConnection, SqlCommand>().ExecuteAsync<SqlParameter>(masterDatabaseConnectionString,
																					   query,
																					   cancellationToken).ConfigureAwait(false);
		}

		private async Task StoreLogFile(string logFileFullName, 
			IEnumerable<string> logLines, 
			CancellationToken cancellationToken)
		{
			await Task.Run(() =>
			{
				// Cancellation is checked before creating the file and again before writing, but
				// not during the write.
				cancellationToken.ThrowIfCancellationRequested();

				if (!File.Exists(logFileFullName))
				{
					FileHandler.CreateFile(new LocalPathName(logFileFullName, false),
										   out var resultExceptionMessage);

					ExceptionHelper.ThrowExceptionOnErrorMessage<ProvisioningException>(resultExceptionMessage,
																						 message => new ProvisioningException(message),
																						 "Unable to create log file '{0}'.",
																						 logFileFullName);
				}

				cancellationToken.ThrowIfCancellationRequested();

				// WriteAllLines replaces any existing contents instead of appending.
				File.WriteAllLines(logFileFullName, logLines);
			}).ConfigureAwait(false);
		}
	}
}
