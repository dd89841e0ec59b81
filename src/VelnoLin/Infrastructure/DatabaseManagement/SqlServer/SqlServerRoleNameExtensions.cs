/*
 * Converts between role name strings and SqlServerDatabaseRoleNames values in both directions.
 */
using System;
using Microsoft.SqlServer.Management.Dmf;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
	public static class SqlServerRoleNameExtensions
	{
		public static SqlServerDatabaseRoleNames ToSqlServerRole(string sqlRoleName)
		{
			// Underscores are removed and case is ignored, so 'ab_cd' becomes 'abcd' and matches a
			// member named AbCd. A null argument fails on Replace before any parsing.
			if (Enum.TryParse(sqlRoleName.Replace(@"_",
				string.Empty),
				true,
				out SqlServerDatabaseRoleNames dbRole))
			{
				return dbRole;
			}

			throw new ArgumentException("Unable to translate '" +
				sqlRoleName +
				"' to enum value of type SqlServerDatabaseRoleNames");
		}

		public static string ToSqlServerRoleName(this SqlServerDatabaseRoleNames roleName)
		{
			var enumName = Enum.GetName(typeof(SqlServerDatabaseRoleNames),
				roleName);
			// GetName returns null for a value with no named member, and that case is turned into
			// an exception below.
			string parsingResult = enumName?.ToLowerInvariant();

			if (parsingResult == null)
			{
				throw new InvalidOperandException(string.Format(@"Unable to obtain server role name {0}",
					roleName));
			}

			// An underscore goes after the first two characters, so AbCd gives 'ab_cd', which
			// ToSqlServerRole maps back. A name shorter than two characters makes Insert throw.
			return parsingResult.Insert(2,
				@"_");
		}
	}
}
