/*
 * Adds a SQL Server user to one or more database roles. It builds a single batch that starts with
 * a USE of the target database and then runs one sp_addrolemember call per requested role. The
 * batch runs over a connection built from the master descriptor.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Adapters;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		public static async Task AddUserToDatabaseRolesAsync(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, string userName, CancellationToken cancellationToken, params SqlServerDatabaseRoleNames[] roleNames)
		{
			Assertion.NotNull(cancellationToken, nameof(cancellationToken));

			DatabaseDescriptorExtensions.Assert(masterDatabaseDescriptor, DatabaseSystemName.SqlServer);
			Assertion.IsTrue(DatabaseDescriptorExtensions.IsMaster(masterDatabaseDescriptor), "Master database descriptor is expected.");
			Assertion.NotNullOrWhiteSpace(databaseName, nameof(databaseName));
			Assertion.NotNullOrWhiteSpace(userName, nameof(userName));

			// An empty params array would produce a batch containing only the USE statement, so it
			// is rejected.
			if (!roleNames.Any())
			{
				throw new ArgumentException("At least one role name expected.");
			}

			var builder = new StringBuilder()
				.AppendLine($"USE [{databaseName.Replace("]", "]]")}];");

			string connectionString = masterDatabaseDescriptor.BuildConnectionString();

			foreach (SqlServerDatabaseRoleNames roleName in roleNames)
			{
				// Each role name is written into the SQL text, while the user name is bound once
				// as @memberName and reused by every EXEC line.
				builder.AppendLine($"EXEC sp_addrolemember @rolename='{roleName.ToSqlServerRoleName()}', @membername=@memberName;");
			}

			string sql = builder.ToString();

			// The whole batch runs in one call, so the USE statement applies to every role
			// addition that follows it.
			await new Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand>().ExecuteAsync(connectionString, sql, cancellationToken, new System.Data.SqlClient.SqlParameter("@memberName", userName)).ConfigureAwait(false);
		}
	}
}
