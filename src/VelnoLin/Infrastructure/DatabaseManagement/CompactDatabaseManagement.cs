/*
 * Implements the database management contract for SQLite, where a database is a single file named
 * by the descriptor's Server value. CreateDatabase creates that file, then loads the schema from
 * an embedded resource through ReadSchemaScript and runs it with ExecuteScript. ExecuteScript
 * splits a script into statements and runs each one through a single shared Database helper.
 * Failures while creating the file or running a script are returned through errorMessage instead
 * of being thrown.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Data.SQLite;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class CompactDatabaseManagement : IDatabaseManagement
    {
        /// <summary>
        /// Created once in the constructor and reused by every ExecuteScript call; each call passes
        /// its own connection string.
        /// </summary>
        private readonly Database<SQLiteConnection, SQLiteCommand> _database;

        public CompactDatabaseManagement()
        {
            _database = new Database<SQLiteConnection, SQLiteCommand>();
        }

        /// <summary>
        /// The schema of a new SQLite database: Scripts/SQLiteSchema.sql, embedded in this assembly.
        /// </summary>
        public static string ReadSchemaScript()
        {
            // If no resource has this name, the stream is null and the StreamReader constructor
            // throws ArgumentNullException, and CreateDatabase does not catch it.
            using (var stream = typeof(CompactDatabaseManagement).Assembly.GetManifestResourceStream("VelnoLin.Infrastructure.DatabaseManagement.SQLiteSchema.sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A SQLite database is the file that the descriptor names as its data source.
        /// </summary>
        public bool DoesDatabaseExist(DatabaseDescriptor databaseDescriptor, string databaseToVerify, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Only the file's presence decides the result, and a missing file gives false rather
            // than an error.
            return File.Exists(databaseDescriptor.Server);
        }

        public Task<bool> DoesDatabaseExistAsync(DatabaseDescriptor databaseDescriptor, string databaseToVerify, CancellationToken cancellationToken)
        {
            // Runs the same file check synchronously and returns it as an already completed task.
            return Task.FromResult(File.Exists(databaseDescriptor.Server));
        }

        public bool DoesDatabaseTableExist(DatabaseDescriptor databaseDescriptor, string table, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public Task<bool?> DoesUserHaveSqlServerRoleAsync(DatabaseDescriptor masterDatabaseDescriptor, string userName, SqlServerRoleDescriptor expectedServerRoleDescriptor, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Executes a sql script on a SQLite database by removing line-leading GO separators,
        /// splitting the script into statements separated by --#NEXTSTATEMENT#
        /// and calling
        /// <see cref="Database{TSqlConnection,TSqlCommand}.Execute(string,string)"/> for each statement.
        /// </summary>
        public void ExecuteScript(DatabaseDescriptor databaseDescriptor, string script, out string errorMessage)
        {
            // Starts empty so that a run without errors reports an empty message; the catch below
            // replaces it.
            errorMessage = string.Empty;
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SQLite);
                // The anonymous object gives the assertion an expression over a member named
                // script.
                var x = new
                {
                    script
                };

                // A null, empty or whitespace-only script is rejected here and ends up in
                // errorMessage.
                Assertion.NotNullOrWhiteSpace(x.script, () => x.script);

                // For example, with "\r\n" as the newline, "a\r\nGO\r\n--#NEXTSTATEMENT#\r\nb"
                // becomes "a\r\n\r\n--#NEXTSTATEMENT#\r\nb" and splits into "a\r\n\r\n" and
                // "\r\nb"; only empty pieces are dropped, not whitespace-only ones.
                var segments = x.script.Replace($"{Environment.NewLine}GO", Environment.NewLine)
                    .Split(new[] { "--#NEXTSTATEMENT#" }, StringSplitOptions.RemoveEmptyEntries);

                // Statements run in script order, and the first one that throws stops the loop, so
                // no later statement runs.
                for (var i = 0; i < segments.Length; i++)
                {
                    var segment = segments[i];
                    _database.Execute(databaseDescriptor.BuildConnectionString(), segment);
                }
            }
            catch (Exception exception)
            {
                // The message carries the descriptor details and the whole unsplit script.
                errorMessage = exception.ToLogMessage("Error on executing script. {0} Script: {1}", databaseDescriptor.ToLogMessage(), script);
            }
        }

        public void ExecuteSqlScript(DatabaseDescriptor databaseDescriptor, string sqlScriptFileFullName, string logFileFullName, string dataSource, string databaseName, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public Task ExecuteSqlScriptAsync(DatabaseDescriptor masterDatabaseDescriptor, string sqlScriptFileFullName, string logFileFullName, string dataSource, string databaseName, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates the SQLite database file that the descriptor names (one database a file) and runs the schema
        /// script in it. An existing file is left as it is and reported.
        /// </summary>
        public void CreateDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage)
        {
            // errorMessage is assigned only in the catch below or by ExecuteScript, so after a
            // successful creation the result is whatever the schema run reports.
            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SQLite);
                // An existing file goes to the catch as an IOException, so the file stays
                // untouched and the schema is not run.
                if (File.Exists(databaseDescriptor.Server))
                {
                    throw new IOException($"The database file '{databaseDescriptor.Server}' exists already.");
                }

                // Creates an empty database file at the Server path before any schema exists.
                SQLiteConnection.CreateFile(databaseDescriptor.Server);
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage($"Error on creating database. {databaseDescriptor.ToLogMessage()}");
                return;
            }

            // Runs outside the try, so an exception from reading the schema resource is thrown to
            // the caller, while statement failures arrive in errorMessage.
            ExecuteScript(databaseDescriptor, ReadSchemaScript(), out errorMessage);
        }

        public void DeleteDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void CreateStandardLogin(DatabaseDescriptor databaseDescriptor, string login, string password, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void CreateAdminLogin(DatabaseDescriptor masterDatabaseDescriptor, string login, string password, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void SetDefaultDatabaseForLogin(DatabaseDescriptor databaseDescriptor, string database, string login, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void SetUserPassword(DatabaseDescriptor databaseDescriptor, string userName, string password)
        {
            throw new NotImplementedException();
        }

        public void DeleteLogin(DatabaseDescriptor databaseDescriptor, string login, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void CreateDatabaseUser(DatabaseDescriptor databaseDescriptor, string database, string user, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public TransferLocationDescriptor Backup(DatabaseDescriptor masterDatabaseDescriptor, BackupControlSet backupControlSet, string databaseToBackup, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public void Restore(DatabaseDescriptor databaseDescriptor, BackupControlSet backupControlSet, string databaseToRestore, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public string GetServerInstanceName(DatabaseDescriptor masterDatabaseDescriptor, out string errorMessage)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetServerInstanceNameAsync(DatabaseDescriptor masterDatabaseDescriptor, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DoesDatabaseTableExistAsync(DatabaseDescriptor databaseDescriptor, string table, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
