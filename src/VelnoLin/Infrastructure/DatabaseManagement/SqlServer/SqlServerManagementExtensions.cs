namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Account names, role names and log files as the SQL Server database management reads and writes them.
    /// </summary>
    internal static class SqlServerManagementExtensions
    {
        public static bool HasCharacters(this string value) => !string.IsNullOrEmpty(value);

        /// <summary>
        /// A Windows login: DOMAIN\name.
        /// </summary>
        public static bool IsWindowsLogin(this string accountName)
        {
            var index = accountName?.IndexOf('\\') ?? -1;
            return index > 0 && index < accountName.Length - 1;
        }

        /// <summary>
        /// A Windows account in its principal name form: name@domain.
        /// </summary>
        public static bool IsWindowsAccount(this string accountName)
        {
            var index = accountName?.IndexOf('@') ?? -1;
            return index > 0 && index < accountName.Length - 1;
        }

        /// <summary>
        /// A database role as SQL Server names it (db_owner, db_datareader ...).
        /// </summary>
        public static SqlServerDatabaseRoleNames AsRoleNames(this string roleName) =>
            (SqlServerDatabaseRoleNames)Enum.Parse(typeof(SqlServerDatabaseRoleNames), roleName.Replace("_", string.Empty), true);

        /// <summary>
        /// The LIKE pattern of a fixed server role's name.
        /// </summary>
        public static string GetLikesComparisonPattern(this SqlServerDatabaseRoleNames roleNames, SqlServerRoleDescriptor serverRole) =>
            serverRole.ToSqlServerRoleName();

        /// <summary>
        /// Every member of <see cref="SqlServerRoleDescriptor"/> is a fixed role of the server.
        /// </summary>
        public static bool IsServerDefinedRole(this SqlServerRoleDescriptor role) => Enum.IsDefined(typeof(SqlServerRoleDescriptor), role);

        /// <summary>
        /// Appends the lines to the log file; its folder is created when missing.
        /// </summary>
        public static Task WriteLogAsync(this string logFileFullName, IEnumerable<string> logLines, CancellationToken cancellationToken)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(logFileFullName));
            Directory.CreateDirectory(folder);
            File.AppendAllLines(logFileFullName, logLines);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Values that differ from one database server to another. SQL Server names its fixed roles alike on every server,
    /// so the role names have no server-specific value.
    /// </summary>
    internal static class DatabaseServerSpecificsProvider
    {
        public static Task<T> GetConfigurationValueAsync<T>(DatabaseDescriptor databaseDescriptor, string key, CancellationToken cancellationToken) =>
            Task.FromResult(default(T));
    }
}
