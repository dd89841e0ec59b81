/*
 * Builds and runs T-SQL that creates a SQL Server login, maps a database user to a login, or drops
 * a login. Each method takes a descriptor that must be for SQL Server and for the master database,
 * and checks its other arguments first. It then builds a connection string from that descriptor
 * and concatenates a statement. Names are placed inside square brackets, with any "]" doubled. The
 * statement runs through a new Database<SqlConnection, SqlCommand> with no parameters.
 */
using VelnoLin.Infrastructure.Advanced.Database;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		/// <inheritdoc />
		public virtual async Task CreateLoginAsync
			(
				DatabaseDescriptor masterDatabaseDescriptor,
				string loginName,
				string password,
				CancellationToken cancellationToken
			)
		{
			// These two checks come before any argument checks, so a descriptor that is not for
			// SQL Server or not for master fails first.
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

			Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));

			var isWindowsLogin = loginName.Contains("\\");
			if (!isWindowsLogin)
			{
				Assertion.NotNullOrWhiteSpace(password, nameof(password));
			}
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			// Despite its name, this holds the connection string built from the master descriptor.
			var databaseName = masterDatabaseDescriptor.BuildConnectionString();
			// SMO's MakeSqlString returns the password as a quoted T-SQL string literal, with
			// embedded quotes doubled.
			var sqlLogin = Microsoft.SqlServer.Management.Smo.SqlSmoObject.MakeSqlString(password);

			var stringBuilder = new StringBuilder()
				.AppendLine("CREATE LOGIN [" + loginName.Replace("]", "]]") + "]");
			if (isWindowsLogin)
			{
				stringBuilder.AppendLine("FROM WINDOWS;");
			}
			else
			{
				// The login gets the password, and the server's policy and expiration checks are
				// turned off for it.
				stringBuilder.AppendLine("WITH PASSWORD = " + sqlLogin + ", ")
					.AppendLine("CHECK_POLICY = OFF, CHECK_EXPIRATION = OFF ;");
			}
			string query = stringBuilder.ToString();

			await new Database<SqlConnection, SqlCommand>()
				.ExecuteAsync<SqlParameter>
				(
					databaseName,
					query,
					cancellationToken
				)
				.ConfigureAwait(false);
		}

		/// <inheritdoc />
		public virtual async Task CreateUserForLoginAsync
			(
				DatabaseDescriptor masterDatabaseDescriptor,
				string databaseName,
				string userName,
				CancellationToken cancellationToken
			)
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

			Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
			Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			var connectionString = masterDatabaseDescriptor.BuildConnectionString();
			var quotedUserName = userName.Replace("]", "]]");
			// The connection targets master, so USE switches databases within this batch. The same
			// name is used for both the user and the login.
			var query = new StringBuilder()
				.AppendLine("USE [" + databaseName.Replace("]", "]]") + "];")
				.AppendLine("CREATE USER [" + quotedUserName + "] FOR LOGIN [" + quotedUserName + "];").ToString();

			await new Database<SqlConnection, SqlCommand>()
				.ExecuteAsync<SqlParameter>
				(
					connectionString,
					query,
					cancellationToken
				)
				.ConfigureAwait(false);
		}

		/// <inheritdoc />
		public virtual async Task DeleteLoginAsync
			(
				DatabaseDescriptor masterDatabaseDescriptor,
				string loginName,
				CancellationToken cancellationToken
			)
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "Master database descriptor is expected.");

			Assertion.NotNullOrWhiteSpace(loginName, nameof(loginName));
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			var databaseName = masterDatabaseDescriptor
				.BuildConnectionString();

			// This drops only the login; a database user mapped to it is left in place.
			var query = new StringBuilder()
				.Append("DROP LOGIN [" + loginName.Replace("]", "]]") + "]").ToString();

			await new Database<SqlConnection, SqlCommand>()
				.ExecuteAsync<SqlParameter>
				(
					databaseName,
					query,
					cancellationToken
				)
				.ConfigureAwait(false);
		}
	}
}
