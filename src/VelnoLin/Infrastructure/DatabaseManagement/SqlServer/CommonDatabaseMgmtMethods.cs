namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// The script and account-name helpers of the SQL Server database management: the batches of a script split at its
    /// GO lines, each run on one connection opened from the descriptor's connection string.
    /// </summary>
    internal static class CommonDatabaseMgmtMethods
    {
        /// <summary>
        /// Runs each batch of the script (split at its GO lines) on one connection, in order.
        /// </summary>
        public static async Task ExecuteSqlAsync(DatabaseDescriptor databaseDescriptor, string sql, CancellationToken cancellationToken)
        {
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                foreach (var batch in TransactSqlCommandSplitter.Parse(sql))
                {
                    using (var command = new SqlCommand(batch, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// The batches of a script file, split at its GO lines.
        /// </summary>
        public static async Task<IEnumerable<string>> ExtractSqlStatementsAsync(string sqlScriptFileFullName)
        {
            using (var reader = new StreamReader(sqlScriptFileFullName))
            {
                return TransactSqlCommandSplitter.Parse(await reader.ReadToEndAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Doubles the single quotes of a value that goes into a quoted literal or LIKE pattern.
        /// </summary>
        public static string GetEscapedPatternForCommandEscape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// The login name of an account; <see cref="ConnectionString.SqlServerIntegratedSecurityUserName"/> is the Windows account of the process.
        /// </summary>
        public static string ToSqlServerLoginName(string userName) =>
            userName == ConnectionString.SqlServerIntegratedSecurityUserName ? $"{Environment.UserDomainName}\\{Environment.UserName}" : userName;
    }

    /// <summary>
    /// Splits a Transact-SQL script into its batches at the lines that hold only GO, as the SQL Server tools do.
    /// </summary>
    internal static class TransactSqlCommandSplitter
    {
        public static IEnumerable<string> Parse(string script)
        {
            var batches = new List<string>();
            var batch = new List<string>();
            foreach (var line in (script ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (string.Equals(line.Trim(), "GO", StringComparison.OrdinalIgnoreCase))
                {
                    AddBatch(batches, batch);
                }
                else
                {
                    batch.Add(line);
                }
            }

            AddBatch(batches, batch);
            return batches;
        }

        public static IEnumerable<string> ParseFile(string sqlScriptFileFullName) => Parse(File.ReadAllText(sqlScriptFileFullName));

        private static void AddBatch(List<string> batches, List<string> lines)
        {
            var text = string.Join(Environment.NewLine, lines).Trim();
            if (text.Length > 0)
            {
                batches.Add(text);
            }

            lines.Clear();
        }
    }
}
