/*
 * Runs a SQL script read from a file, and checks whether a login belongs to a SQL Server server
 * role by querying the master database. The script helper reads the whole file as UTF-8 and
 * returns whatever ExecuteSqlScriptAsync yields for that text. The role check turns the role
 * descriptor into a role name, passes it and the user name as parameters to IS_SRVROLEMEMBER, and
 * maps the integer answer to a nullable bool.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Text;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public abstract partial class AsyncSqlServerDatabaseManagement
	{
		public static async Task<IEnumerable<string>> CreateSchemaFromFileAsync(string sqlScriptFileFullName, string connectionString, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The path is checked before reading, and the path appears in the message if it does
			// not exist.
			Assertion.IsTrue(File.Exists(sqlScriptFileFullName), $"Script file: '{sqlScriptFileFullName}' does not exist.");

			var sqlScript = File.ReadAllText(sqlScriptFileFullName, Encoding.UTF8);

			return await ExecuteSqlScriptAsync(connectionString, sqlScript, cancellationToken).ConfigureAwait(false);
		}

		public static async Task<bool?> IsUserInRoleAsync(string userName, DatabaseDescriptor masterDatabaseDescriptor, SqlServerRoleDescriptor expectedServerRoleDescriptor, CancellationToken cancellationToken = default(CancellationToken))
		{
			masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
			Assertion.NotNullOrEmpty(userName, () => userName);
			// IS_SRVROLEMEMBER reports server-level membership, so the query must run against
			// master.
			Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "DoesDatabaseExistAsync expects a master database descriptor.");

			var roleName = expectedServerRoleDescriptor.ToSqlServerRoleName();

			var databaseConnection = new Database<SqlConnection, SqlCommand>();

			var result = await databaseConnection.RetrieveValueAsync<SqlParameter, int?>(
				masterDatabaseDescriptor.BuildConnectionString(),
				@"SELECT IS_SRVROLEMEMBER(@Role, @UserName);",
				cancellationToken,
				new[]
				{
					new SqlParameter()
					{
						ParameterName = "Role",
						DbType = System.Data.DbType.String,
						Size = 255,
						Value = roleName
					},
					new SqlParameter()
					{
						ParameterName = "UserName",
						DbType = System.Data.DbType.String,
						Size = 255,
						Value = userName
					}
				}).ConfigureAwait(false);

			// The function returns 1 for a member, 0 for a non-member and NULL for an unknown role
			// or login, so NULL becomes null and 0 becomes false.
			return result.HasValue ? (result.Value == 1) : (bool?)null;
		}
	}
}
