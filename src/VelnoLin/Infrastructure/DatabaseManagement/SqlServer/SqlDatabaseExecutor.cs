namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs the statements of a script, one batch each and in order, in a database of a SQL Server: with the SQL login
    /// given, or with the Windows account of the process when no user is given.
    /// </summary>
    internal class SqlDatabaseExecutor
    {
        private readonly string _connectionString;
        private readonly int _commandTimeoutSeconds;

        public SqlDatabaseExecutor(string databaseName, string dataSource, string userName, string password, int commandTimeoutSeconds)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = dataSource, InitialCatalog = databaseName };
            if (string.IsNullOrEmpty(userName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userName;
                builder.Password = password;
            }

            _connectionString = builder.ConnectionString;
            _commandTimeoutSeconds = commandTimeoutSeconds;
        }

        /// <summary>
        /// Runs the statements on one connection; the server's messages go to <paramref name="message"/>. The first
        /// failing statement ends the run with its exception.
        /// </summary>
        public async Task ExecuteStatementsAsync(IEnumerable<string> statements, Action<string> message, CancellationToken cancellationToken)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.InfoMessage += (sender, e) => message(e.Message);
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                foreach (var statement in statements)
                {
                    using (var command = new SqlCommand(statement, connection) { CommandTimeout = _commandTimeoutSeconds })
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs a script through a <see cref="SqlDatabaseExecutor"/> and writes the server's messages, and the error that
    /// ended the run, to a log file.
    /// </summary>
    internal class LoggingSqlDbExecutor
    {
        private readonly SqlDatabaseExecutor _executor;
        private readonly string _logFileFullName;

        public LoggingSqlDbExecutor(SqlDatabaseExecutor executor, string logFileFullName)
        {
            _executor = executor;
            _logFileFullName = logFileFullName;
        }

        public async Task ExecuteStatementsAsync(IEnumerable<string> statements, CancellationToken cancellationToken)
        {
            var logLines = new List<string>();
            try
            {
                await _executor.ExecuteStatementsAsync(statements, logLines.Add, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logLines.Add($"Error: {exception.Message}");
                throw;
            }
            finally
            {
                try
                {
                    await _logFileFullName.WriteLogAsync(logLines, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The log never changes the outcome of the script run.
                }
            }
        }
    }
}
