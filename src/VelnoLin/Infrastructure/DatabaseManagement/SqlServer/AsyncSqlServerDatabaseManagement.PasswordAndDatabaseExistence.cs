  using System;
using System.Data;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using MSLogin = Microsoft.SqlServer.Management.Smo.Login;
using Server = Microsoft.SqlServer.Management.Smo.Server;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	/// <summary>
	/// Async base class for operations at database provisioning time.
	/// </summary>
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		/// <summary>
		///		Changes the password of the specified login.
		/// </summary>
		/// <param name="masterDatabaseDescriptor">A database descriptor representing the master database.</param>
		/// <param name="loginName">The login to changed the password for.</param>
		/// <param name="password">The new login password.</param>
		/// <param name="cancellationToken">A cancellation token that a user can pass to the asynchronous operation.</param>
		public virtual async Task ChangePassword(DatabaseDescriptor masterDatabaseDescriptor, string loginName, string password, CancellationToken cancellationToken)
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			// Both methods require the descriptor to point at master, because logins and
			// sys.databases are queried at server level.
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

			Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
			Assertion.NotNullOrWhiteSpace(password, nameof(password));
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			var connectionString = masterDatabaseDescriptor.BuildConnectionString();
			SqlConnection sqlConnection = null;

			try
			{
				sqlConnection = new SqlConnection(connectionString);
				// The connection is opened asynchronously here so cancellation applies to the
				// connect step; the SMO calls that follow are synchronous.
				await sqlConnection.OpenAsync(cancellationToken).ConfigureAwait(false);

				var serverConnection = new ServerConnection(sqlConnection);
				try
				{
					var svr = new Server(serverConnection);

					// The null-conditional makes a null Logins collection count as a missing
					// login, so both cases raise ProvisioningException instead of a null reference
					// error.
					if (svr.Logins?.Contains(loginName) != true)
					{
						throw new ProvisioningException($"The login with identity {loginName} doesn't exist on the SQL server!");
					}

					var login = svr.Logins[loginName];
					// The password change runs inside an explicit transaction on the server
					// connection; if ChangePassword throws, CommitTransaction is skipped and the
					// finally block only disconnects.
					serverConnection.BeginTransaction();
					login.ChangePassword(password);
					serverConnection.CommitTransaction();
				}
				finally
				{
					// Disconnect runs even when the login check throws, so the SMO connection is
					// released before the underlying SqlConnection is disposed in the outer
					// finally.
					serverConnection.Disconnect();
				}
			}
			finally
			{
				sqlConnection?.Dispose();
			}
		}

		/// <summary>
		///		Verifies the existence of the specified database.
		/// </summary>
		/// <param name="databaseDescriptor">A database descriptor representing the master database.</param>
		/// <param name="databaseToVerify">The database to verify whether exists or not.</param>
		/// <param name="cancellationToken">
		///		A cancellation token that a user can pass to the asynchronous operation.
		/// </param>
		/// <returns>Either true if the database exists, otherwise, false will be returned.</returns>
		public virtual async Task<bool> DoesDatabaseExistAsync(DatabaseDescriptor databaseDescriptor, string databaseToVerify, CancellationToken cancellationToken)
		{
			databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(databaseDescriptor.IsMaster(), "DoesDatabaseExistAsync expects a master database descriptor.");
			
			Assertion.NotNullOrWhiteSpace(databaseToVerify, () => databaseToVerify);
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));
			var database = new Database<SqlConnection, SqlCommand>();

			// The name is passed as a parameter rather than concatenated into the query text;
			// names longer than 255 characters are truncated to the parameter size.
			var paramList = new SqlParameter
			{
				ParameterName = "Database",
				DbType = DbType.String,
				Size = 255,
				Value = databaseToVerify
			};

			var result =
				await database.RetrieveValueAsync<SqlParameter, string>(databaseDescriptor.BuildConnectionString(), "SELECT name FROM master.sys.databases WHERE name = @Database", cancellationToken, paramList)
					.ConfigureAwait(false);
			// No matching row yields null, so any returned name means the database exists.
			return result != null;
		}
	}
}
