/*
 * Converts between role name text and SqlServerRoleDescriptor values in both directions.
 */
using Microsoft.SqlServer.Management.Dmf;
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class SqlServerRoleDescriptorConverter
    {
        /// <summary>
        /// Parsing ignores case, so the lower-case text produced by ToSqlServerRoleName converts
        /// back to the same member.
        /// </summary>
        public static SqlServerRoleDescriptor ToSqlServerRole(string sqlRoleName)
        {
            if (Enum.TryParse(sqlRoleName, true, out SqlServerRoleDescriptor result))
            {
                return result;
            }
            throw new ArgumentException("Unable to translate '" + sqlRoleName + "' to enum value of type SqlServerRoleDescriptor");
        }

        public static string ToSqlServerRoleName(this SqlServerRoleDescriptor roleName)
        {
            // Enum.GetName returns null for a value with no named member, such as an out-of-range
            // cast, and that leads to the exception below.
            string roleNameString = Enum.GetName(typeof(SqlServerRoleDescriptor), roleName)?.ToLowerInvariant();
            if (roleNameString == null)
            {
                throw new InvalidOperandException($"Unable to obtain server role name {roleName}");
            }
            return roleNameString;
        }
    }
}
