/*
 * Carries out administration tasks on Microsoft SQL Server: backup and restore, creating and
 * dropping databases, logins and users, role checks, script execution and existence checks. Most
 * public methods take a descriptor that must target SQL Server, and usually master. They send
 * T-SQL through the shared _database helper or through SMO, and report failure in an out
 * errorMessage that is empty on success. SetUserPassword and the static helpers throw instead.
 * Restore chains several of the class's own methods in a fixed order and stops at the first error.
 * Names that are spliced into SQL text go through QuoteIdentifier or QuoteLiteral; the other
 * values are sent as SqlParameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    ///     Manager for database management actions on Microsoft SQL Server databases.
    /// </summary>
    public class SqlServerDatabaseManagement : IDatabaseManagement
    {
        /// <summary>
        /// Runs the T-SQL of every instance method except ExecuteSqlScript and SetUserPassword,
        /// which work through SMO on their own SqlConnection. It is the class's only field, so
        /// calls share no state beyond this helper.
        /// </summary>
        private readonly Database<SqlConnection, SqlCommand> _database;

        /// <summary>
        /// Each call hands the helper a connection string built from its own descriptor, so one
        /// manager can work against several servers.
        /// </summary>
        public SqlServerDatabaseManagement()
        {
            _database = new Database<SqlConnection, SqlCommand>();
        }

        /// <summary>
        ///     Backup a database.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database description of the master database.</param>
        /// <param name="backupControlSet">The backup control set containing information regarding the backup location.</param>
        /// <param name="databaseToBackup">Name of the database to backup.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public TransferLocationDescriptor Backup(DatabaseDescriptor masterDatabaseDescriptor,
            BackupControlSet backupControlSet, string databaseToBackup, out string errorMessage)
        {
            // Backup runs in three steps: validate the inputs, have the server write the backup to
            // the handler's SourceLocation, then let the handler copy it to TargetLocation when
            // needed. result stays null unless every step succeeds, so a caller gets either a
            // location or a non-empty errorMessage.
            TransferLocationDescriptor result = null;

            try
            {
                // These checks run inside the try, so any exception they raise ends up in
                // errorMessage with a null result instead of reaching the caller.
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(),
                    "Backup expects a master database descriptor.");
                backupControlSet.AssertBackup();

                Assertion.NotNullOrWhiteSpace(databaseToBackup, () => databaseToBackup);

                errorMessage = string.Empty;

                // The handler derives two locations from the control set: SourceLocation is the
                // path the server is told to write to, and TargetLocation is where the file ends
                // up after the optional copy.
                var backupMediaHandler = new BackupMediaHandler(backupControlSet);
                var backupFileName = backupMediaHandler.SourceLocation.FullPathAndFileName;

                // BACKUP DATABASE accepts variables for both the database name and the disk path,
                // so neither is spliced into the text. WITH INIT overwrites any backup sets
                // already in the file, so afterwards the file holds only this backup.
                _database.Execute(masterDatabaseDescriptor.BuildConnectionString(),
                    "BACKUP DATABASE @Database TO DISK = @BackupFile WITH INIT",
                    new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 255, Value = databaseToBackup},
                        new SqlParameter {ParameterName = "BackupFile", DbType = DbType.String, Size = 255, Value = backupFileName}
                    });

                // Runs only after the BACKUP statement has returned, so any copy works on a
                // finished file; the handler decides whether a copy is needed.
                backupMediaHandler.CopyFromSourceFolderToTargetFolderIfNecessary();

                // The descriptor points at TargetLocation, not at the path the server wrote to.
                result = new TransferLocationDescriptor(backupMediaHandler.TargetLocation);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage(
                    "Error on database backup. {0} {1} Database: '{2}'.", masterDatabaseDescriptor.ToLogMessage(),
                    backupControlSet.ToLogMessage(), databaseToBackup);
            }

            return result;
        }

        /// <summary>
        ///     Restore a database.
        /// </summary>
        /// <param name="databaseDescriptor">The database to restore.</param>
        /// <param name="backupControlSet">The backup information needed to restore the database.</param>
        /// <param name="databaseToRestore">Name of the database to restore to.</param>
        /// <param name="errorMessage">Is string.empty when success, otherwise it contains an error message.</param>
        public void Restore(DatabaseDescriptor databaseDescriptor, BackupControlSet backupControlSet, string databaseToRestore, out string errorMessage)
        {
            // Restore checks in a fixed order and returns at the first helper that reports an
            // errorMessage: sysadmin role, database existence (creating the database when absent),
            // target file paths, then single-user mode. The inner try/finally starts only after
            // single-user mode has been requested, so multi-user mode is put back only in that
            // case. backupFilePath stays empty until the copy step, so earlier failures log an
            // empty file path.
            string backupFilePath = string.Empty;
            bool doesUserHaveSqlServerRole;

            try
            {
                // The existence check, CREATE DATABASE, the ALTER statements and RESTORE all run
                // on this descriptor's connection, which is why it must point at master.
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "Restore expects a master database descriptor.");

                backupControlSet.AssertRestore();

                Assertion.NotNullOrWhiteSpace(databaseToRestore, () => databaseToRestore);

                // Restore requires the connected login to hold the sysadmin role. Any failure of
                // the check itself is reported separately from a plain "not a member" result.
                doesUserHaveSqlServerRole = DoesUserHaveSqlServerRole(databaseDescriptor,
                    SqlServerRoleDescriptor.SysAdmin, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Cannot check sql server roles: '" + databaseDescriptor.ToLogMessage() + "'. Error: " +
                                   errorMessage;
                    return;
                }

                // Any result other than 1 from IS_SRVROLEMEMBER ends the restore here, before any
                // database is created or altered.
                if (!doesUserHaveSqlServerRole)
                {
                    errorMessage =
                        $"Cannot restore database: '{databaseToRestore}'. Database descriptor: " +
                        $"{databaseDescriptor.ToLogMessage()} Error: The sysadmin role is required to perform the restore operation!";

                    return;
                }

                // sqlCommand holds the master connection string; the RESTORE statement below runs
                // on it.
                var sqlCommand = databaseDescriptor.BuildConnectionString();

                // Check whether database exists
                var doesDatabaseExist = DoesDatabaseExist(databaseDescriptor, databaseToRestore, out errorMessage);
                // The helpers return false or null when they fail, so each out errorMessage is
                // checked right away; otherwise a failed check would read as "absent".
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage = "Could not check database existence " + databaseToRestore + ". " +
                                   errorMessage;
                    return;
                }

                // A missing target is created first so that GetDatabaseFileDescriptor can read its
                // physical file paths, which the restore then uses as MOVE destinations.
                if (!doesDatabaseExist)
                {
                    CreateDatabase(databaseDescriptor, databaseToRestore, out errorMessage);

                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        errorMessage = "Could not create database " + databaseToRestore + ". " + errorMessage;
                        return;
                    }
                }

                // Gives the physical paths of the target's own data and log files; the restored
                // files are moved onto exactly these paths.
                var dbFileDesc = GetDatabaseFileDescriptor(databaseDescriptor, databaseToRestore, out errorMessage);
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage = "Could not get database file descriptor " + databaseToRestore + ". " + errorMessage;
                    return;
                }

                // Checks the descriptor before its paths are used in the MOVE clauses; any
                // exception from it is reported by the outer catch.
                dbFileDesc.Assert();

                // SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions, so RESTORE with
                // REPLACE can get exclusive access to the target database.
                SetToSingleUserMode(databaseDescriptor, databaseToRestore, out errorMessage);

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage = "Could not set database to single user mode. Database:'" +
                                   databaseToRestore + "'. " + errorMessage;
                    return;
                }

                // From here on the finally puts the database back into multi-user mode on every
                // exit. This covers the early return when no backup position is found and any
                // exception from the copy or the restore.
                try
                {

                // Unlike Backup, the restore reads TargetLocation, so the copy step must run first
                // to bring the file over from SourceLocation whenever the handler decides a copy
                // is needed.
                var backupMediaHandler = new BackupMediaHandler(backupControlSet);
                backupMediaHandler.CopyFromSourceFolderToTargetFolderIfNecessary();

                backupFilePath = backupMediaHandler.TargetLocation.FullPathAndFileName;

                // A backup file can hold several backup sets, and the highest Position in its
                // header picks the latest. For example, header rows with positions 1, 2 and 3 give
                // 3, and the statement then reads WITH FILE = 3.
                var count = ProvideDatabaseBackupCount(databaseDescriptor, backupFilePath);
                // ExtractMaxPositionValue turns any failure to read a number into null. The
                // finally still switches the database back to multi-user mode after this return.
                if (!count.HasValue)
                {
                    errorMessage = "Could not determine the latest backup in file " + backupFilePath + ".";
                    return;
                }

                // Only the backup set position is spliced into the text; it is an int, so it adds
                // only digits. REPLACE overwrites the existing target, KEEP_REPLICATION keeps
                // replication settings, and each MOVE relocates one logical file of the backup to
                // a physical path of the target.
                var restoreSql = " RESTORE DATABASE @Database                                        " +
                                 $" FROM DISK = @BackupFilePath                                      " +
                                 $" WITH FILE = {count}, REPLACE, KEEP_REPLICATION, " +
                                 " MOVE @OriginalDatabaseMdfName TO @TargetDatabaseMdfFilePath,   " +
                                 " MOVE @OriginalDatabaseLdfName TO @TargetDatabaseLdfFilePath   ";

                    // The MOVE sources are the logical names held in the control set's
                    // SourceDatabaseDescriptor. They must match the logical file names inside the
                    // backup, such as those that GetSourceDatabaseDescriptorFromBackupFile reads
                    // with RESTORE FILELISTONLY.
                    _database.Execute(sqlCommand, restoreSql, new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "Database", DbType = DbType.String,Size = 255, Value = databaseToRestore},
                        new SqlParameter {ParameterName = "BackupFilePath", DbType = DbType.String, Size = 255, Value = backupFilePath},
                        new SqlParameter {ParameterName = "OriginalDatabaseMdfName", DbType = DbType.String, Size = 255, Value = backupControlSet.SourceDatabaseDescriptor.SourceDatabaseLogicalDataFileName },
                        new SqlParameter {ParameterName = "OriginalDatabaseLdfName", DbType = DbType.String, Size = 255, Value = backupControlSet.SourceDatabaseDescriptor.SourceDatabaseLogicalLogFileName},
                        new SqlParameter {ParameterName = "TargetDatabaseMdfFilePath", DbType = DbType.String, Size = 255, Value = dbFileDesc.DatabaseFilePath},
                        new SqlParameter {ParameterName = "TargetDatabaseLdfFilePath", DbType = DbType.String, Size = 255, Value = dbFileDesc.DatabaseLogFilePath}
                    });
                }
                finally
                {
                    // A separate out variable keeps a successful switch from clearing a message
                    // set earlier, such as the missing-position error.
                    SetToMultiUserMode(databaseDescriptor, databaseToRestore, out var multiUserErrorMessage);

                    // A failed switch replaces any message already set. If the restore threw, the
                    // outer catch runs after this block and replaces this message in turn.
                    if (!string.IsNullOrWhiteSpace(multiUserErrorMessage))
                        errorMessage = "Could not set database to multi user mode. Database:'" + databaseToRestore + "'. " + multiUserErrorMessage;
                }
            }
            catch (Exception e)
            {
                // backupFilePath is included so that a failure after the copy step names the file
                // that was actually used.
                errorMessage = e.ToLogMessage("Error on restoring database. {0} {1} Database: '{2}'. File path: '{3}'.",
                    databaseDescriptor.ToLogMessage(), backupControlSet.ToLogMessage(), databaseToRestore, backupFilePath);
            }
        }

        /// <summary>
        ///     Verifies whether a database exists.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor of the database to verify.</param>
        /// <param name="databaseToVerify">Name of the database to verify.</param>
        /// <param name="errorMessage">Is string.empty when success, otherwise it contains an error message.</param>
        /// <returns>true if database exists, otherwise false</returns>
        public bool DoesDatabaseExist(DatabaseDescriptor databaseDescriptor, string databaseToVerify,
            out string errorMessage)
        {
            // No master assertion is made here, unlike most methods of this class. A false result
            // alone is ambiguous: it comes back both when the database is absent and when the
            // check failed, and only errorMessage tells the two apart.
            var result = false;

            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                Assertion.NotNullOrWhiteSpace(databaseToVerify, () => databaseToVerify);

                var masterConnectionString = databaseDescriptor.BuildConnectionString();

                // The name is embedded as a string literal made by SMO's MakeSqlString rather than
                // sent as a parameter. The batch selects 1 when DB_ID finds the database and 0
                // otherwise, hence the comparison with 1.
                var checkDatabaseExistenceSql = "IF DB_ID(" + Microsoft.SqlServer.Management.Smo.SqlSmoObject.MakeSqlString(databaseToVerify) +
                                         ") IS NOT NULL SELECT 1 ELSE SELECT 0";

                result = _database.RetrieveValue<SqlParameter, int>(masterConnectionString, checkDatabaseExistenceSql,
                    new List<SqlParameter>(), null, null, null) == 1;
            }
            catch (Exception e)
            {
                result = false;
                errorMessage = e.ToLogMessage(
                    "Error on verifying whether database exists. {0} Database: '{1}'.",
                    databaseDescriptor.ToLogMessage(), databaseToVerify);
            }

            return result;
        }

        /// <summary>
        /// Verifies whether a database table exists.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor of the database holding the table.</param>
        /// <param name="table">Name of the database table that has to be verified.</param>
        /// <param name="errorMessage">Is string.empty when success, otherwise it contains an error message.</param>
        /// <returns>true if database table exists, otherwise false</returns>
        public bool DoesDatabaseTableExist(DatabaseDescriptor databaseDescriptor, string table, out string errorMessage)
        {
            // Looks only in the database the descriptor itself connects to. TABLE_CATALOG must
            // equal databaseDescriptor.Database, the schema is fixed to dbo, and only base tables
            // count, so a view or a same-named table in another schema gives false.
            var result = false;

            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                Assertion.NotNullOrWhiteSpace(table, () => table);

                // Parameter size 128 matches sysname, the type of these INFORMATION_SCHEMA name
                // columns.
                var command = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES " +
                                "WHERE TABLE_TYPE='BASE TABLE' AND TABLE_CATALOG=@Database AND TABLE_SCHEMA = 'dbo' AND " +
                                " TABLE_NAME = @Table";

                string existingTable = _database.RetrieveValue<SqlParameter, string>(databaseDescriptor.BuildConnectionString(), command, new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 128, Value = databaseDescriptor.Database},
                    new SqlParameter {ParameterName = "Table", DbType = DbType.String, Size = 128, Value = table},
                },
                    () => null, () => null, r => null);

                // Any non-null value from the query means a row matched; null, whether no row came
                // back or one of the fallback callbacks supplied it, gives false.
                result = existingTable != null;
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage(
                    "Error on verifying whether database table exists. {0} Table: '{1}'.",
                    databaseDescriptor.ToLogMessage(), table);
                result = false;
            }

            return result;
        }

        /// <summary>
        ///     Executes the specified database script.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor for the master database.</param>
        /// <param name="script">The script to execute.</param>
        /// <param name="errorMessage">Is string.empty when success, otherwise it contains an error message.</param>
        public void ExecuteScript(DatabaseDescriptor databaseDescriptor, string script, out string errorMessage)
        {
            // Sends the whole script to the helper as a single batch after removing batch
            // separators; use ExecuteSqlScript when batches must stay separate.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                // The script runs on the master connection, so a script that targets another
                // database has to select it with its own USE.
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "ExecuteScript expects a master database descriptor.");

                Assertion.NotNullOrWhiteSpace(script, () => script);

                // Only a GO that directly follows Environment.NewLine is removed, and the match is
                // case-sensitive. On Windows, "CREATE TABLE T(a int)\r\nGO\r\nSELECT 1" becomes
                // "CREATE TABLE T(a int)\r\n\r\nSELECT 1", while a lowercase go or a GO on the
                // first line stays in the text.
                var scriptClean = script.Replace(Environment.NewLine + "GO", Environment.NewLine);

                _database.Execute(databaseDescriptor.BuildConnectionString(), scriptClean);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on executing script. {0} Script: {1}", databaseDescriptor.ToLogMessage(), script);
            }
        }

        /// <summary>
        ///     Executes the sql script(s). NOTE: supports the GO statement.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The master database descriptor.</param>
        /// <param name="sqlScriptFileFullName">Full name of the SQL script file.</param>
        /// <param name="logFileFullName">The full name to the target log file.</param>
        /// <param name="dataSource">Server name of where the database server resides.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="errorMessage">If the action succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        /// <remarks>
        ///     When INFORMATION_SCHEMA/sys.tables are queried test whether NOCOUNT is enabled.
        /// </remarks>
        public void ExecuteSqlScript(DatabaseDescriptor masterDatabaseDescriptor, string sqlScriptFileFullName, string logFileFullName,
            string dataSource, string databaseName, out string errorMessage)
        {
            // Unlike ExecuteScript, this reads the script file and hands it to SMO, which splits
            // the text on GO lines itself. Scripts with several batches therefore run as written,
            // against databaseName on dataSource rather than on master.
            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(),
                    "ExecuteSqlScript expects a master database descriptor.");

                Assertion.NotNullOrWhiteSpace(logFileFullName, () => logFileFullName);
                Assertion.NotNullOrWhiteSpace(sqlScriptFileFullName, () => sqlScriptFileFullName);
                Assertion.NotNullOrWhiteSpace(dataSource, () => dataSource);
                Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);

                errorMessage = string.Empty;

                // With SQL authentication the user and password must be present before the
                // connection string is built; with integrated security they are not checked.
                if (!masterDatabaseDescriptor.UseIntegratedSecurity)
                {
                    Assertion.NotNullOrWhiteSpace(masterDatabaseDescriptor.User, () => masterDatabaseDescriptor.User);
                    Assertion.NotNullOrWhiteSpace(masterDatabaseDescriptor.Password, () => masterDatabaseDescriptor.Password);
                }

                // The master descriptor is copied into a builder and only its server and database
                // are replaced, so the authentication settings carry over to the new connection.
                var builder = new SqlServerDatabaseDescriptorBuilder();
                var connectionString = builder.PopulateByDatabaseDescriptor(masterDatabaseDescriptor).WithDataSource(dataSource).
                    WithDatabaseName(databaseName).Build().BuildConnectionString();

                // The static helper has already run the script and returns a filled list, so
                // ToArray only copies the messages.
                string[] infoMessages = ExecuteSQLScriptFile(connectionString, sqlScriptFileFullName).ToArray();

                // The log is written only when the server raised info messages, such as PRINT
                // output. A failed write never reaches errorMessage, because SafelyWriteLog
                // discards all exceptions.
                if (infoMessages.Any())
                    SafelyWriteLog(logFileFullName, infoMessages);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage(
                    "Error on executing SQL script: '{0}'. Script file: '{1}'. Server: '{2}'. Database: '{3}'.",
                    masterDatabaseDescriptor.ToLogMessage(), sqlScriptFileFullName, dataSource,
                    databaseName);
            }
        }

        /// <summary>
        /// Takes the path as object and casts it to string at each use. It creates the file when it
        /// is missing, then File.WriteAllLines replaces the whole content with logLines, so lines
        /// from earlier runs are lost. Every exception is caught and discarded, including any
        /// raised by the create step.
        /// </summary>
        private static void SafelyWriteLog(object logFileFullName, IEnumerable<string> logLines)
        {
            try
            {
                if (!File.Exists((string)logFileFullName))
                {
                    FileHandler.CreateFile(new LocalPathName((string)logFileFullName, false), out var errorMessage);

                    ExceptionHelper.ThrowExceptionOnErrorMessage<ProvisioningException>(errorMessage, s => new ProvisioningException(s),
                        "Unable to create log file '{0}'.", logFileFullName);
                }

                File.WriteAllLines((string)logFileFullName, logLines);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Create a defined database.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor for the master database.</param>
        /// <param name="database">Name of the database to create.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void CreateDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage)
        {
            // The name is not asserted: QuoteIdentifier turns a null name into [] and QuoteLiteral
            // turns it into an empty literal.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "CreateDatabase expects a master database descriptor.");

                var masterConnectionString = databaseDescriptor.BuildConnectionString();

                // The name is escaped two ways: QuoteLiteral for the N'...' lookup in
                // sys.databases and QuoteIdentifier for CREATE DATABASE. For the name a'b]c the
                // text reads WHERE name = N'a''b]c') CREATE DATABASE [a'b]]c]. The IF NOT EXISTS
                // guard lets an existing database pass without error.
                string command =
                    string.Format(
                        "IF NOT EXISTS (SELECT * FROM master.sys.databases WHERE name = N'{0}') CREATE DATABASE {1}",
                        QuoteLiteral(database), QuoteIdentifier(database));

                _database.Execute(masterConnectionString, command);

                // The recovery model and collation changes run even when the database already
                // existed, so calling this on an existing database also resets those two settings.
                // Each statement is a separate call, so if one fails the earlier ones stay applied
                // and errorMessage reports the failure.
                command = "ALTER DATABASE " + QuoteIdentifier(database) + " SET RECOVERY SIMPLE";

                _database.Execute(masterConnectionString, command);

                command = "ALTER DATABASE " + QuoteIdentifier(database) + " COLLATE Latin1_General_CI_AS";

                _database.Execute(masterConnectionString, command);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on creating database. {0} Database: '{1}'.",
                    databaseDescriptor.ToLogMessage(), database);
            }
        }

        /// <summary>
        ///     Delete a defined database.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor for the master database.</param>
        /// <param name="database">Name of the database to delete.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void DeleteDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage)
        {
            // The database is switched to single-user mode first and then dropped; both statements
            // tolerate a database that does not exist.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "DeleteDatabase expects a master database descriptor.");

                var masterConnectionString = databaseDescriptor.BuildConnectionString();

                var dropDatabaseSql = string.Format(
                    "IF EXISTS (SELECT * FROM master.sys.databases WHERE name = N'{0}') DROP DATABASE {1}",
                    QuoteLiteral(database), QuoteIdentifier(database));

                // The statement is built on the server: QUOTENAME brackets the name, and DB_ID
                // skips the ALTER when the database is absent. ROLLBACK IMMEDIATE rolls back and
                // disconnects other sessions, which must be gone before DROP DATABASE can succeed.
                var singleUserSql =
                    "DECLARE @Sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@Database) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE'; IF DB_ID(@Database) IS NOT NULL EXECUTE(@Sql)";

                _database.Execute(masterConnectionString, singleUserSql, new List<SqlParameter>
                {
                    new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 255, Value = database}
                });

                _database.Execute(masterConnectionString, dropDatabaseSql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on deleting database. {0} Database: '{1}'.",
                    databaseDescriptor.ToLogMessage(), database);
            }
        }

        /// <summary>
        ///     Create a standard login.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor for the master database.</param>
        /// <param name="login">Login to create.</param>
        /// <param name="password">The passsword.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void CreateStandardLogin(DatabaseDescriptor databaseDescriptor, string login, string password, out string errorMessage)
        {
            // Recreates the login rather than altering it: any SQL login with the same name is
            // dropped first, so its old password and server role memberships are lost.
            // master.sys.sql_logins lists only SQL-authenticated logins, so a Windows login with
            // that name is not dropped.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "CreateStandardLogin expects a master database descriptor.");

                var path = databaseDescriptor.BuildConnectionString();

                var sql = string.Format("IF EXISTS (SELECT * from master.sys.sql_logins where name='{0}') DROP LOGIN {1}",
                    QuoteLiteral(login), QuoteIdentifier(login));

                _database.Execute(path, sql);

                // The password goes in as an escaped N'...' literal, so the password p'w gives
                // PASSWORD = N'p''w'. With CHECK_POLICY and CHECK_EXPIRATION off, the server
                // applies no password policy or expiry to this login.
                sql = "CREATE LOGIN " + QuoteIdentifier(login) + " WITH PASSWORD = N'" + QuoteLiteral(password) + "', CHECK_POLICY = OFF, CHECK_EXPIRATION = OFF";

                _database.Execute(path, sql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on creating standard login. {0} Login: '{1}'.", databaseDescriptor.ToLogMessage(), login);
            }
        }

        /// <summary>
        ///     Create an administrator login.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Master database descriptor.</param>
        /// <param name="login">Login to create.</param>
        /// <param name="password">The password.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void CreateAdminLogin(DatabaseDescriptor masterDatabaseDescriptor, string login, string password,
            out string errorMessage)
        {
            // Runs the same drop-and-recreate sequence as CreateStandardLogin, then adds the login
            // to the sysadmin server role. The statements are separate calls, so a failure in the
            // role step leaves a plain login behind with errorMessage set.
            errorMessage = string.Empty;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(),
                    "CreateAdminLogin expects a master database descriptor.");

                var path = masterDatabaseDescriptor.BuildConnectionString();

                var sql = string.Format("IF EXISTS (SELECT * from master.sys.sql_logins where name='{0}') DROP LOGIN {1}",
                    QuoteLiteral(login), QuoteIdentifier(login));

                _database.Execute(path, sql);

                sql = "CREATE LOGIN " + QuoteIdentifier(login) + " WITH PASSWORD = N'" + QuoteLiteral(password) + "', CHECK_POLICY = OFF, CHECK_EXPIRATION = OFF";

                _database.Execute(path, sql);

                // sp_addsrvrolemember takes the login as an N'...' string, so it is escaped with
                // QuoteLiteral rather than bracketed.
                sql = "sp_addsrvrolemember @loginame = N'" + QuoteLiteral(login) + "', @rolename = N'sysadmin'";

                _database.Execute(path, sql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on creating admin login. {0} Login: '{1}'.", masterDatabaseDescriptor.ToLogMessage(), login);
            }
        }

        /// <summary>
        /// Sets, through sp_defaultdb, the database a login lands in when its connection names
        /// none. Both login and database go in as escaped string literals, and neither is checked
        /// here; any server error is caught and returned as errorMessage.
        /// </summary>
        public void SetDefaultDatabaseForLogin(DatabaseDescriptor databaseDescriptor, string database, string login, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "SetDefaultDatabaseForLogin expects a master database descriptor.");

                var path = databaseDescriptor.BuildConnectionString();

                var sql = "sp_defaultdb @loginame = N'" + QuoteLiteral(login) + "', @defdb='" + QuoteLiteral(database) + "'";

                _database.Execute(path, sql);
            }
            catch (Exception e)
            {
              errorMessage = e.ToLogMessage(
                    "Error on setting default database for login. {0} Database: '{1}'. Login: '{2}'.", databaseDescriptor.ToLogMessage(),
                    database, login);
            }
        }

        /// <summary>
        ///     Changes the password of an existing login.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor for the master database.</param>
        /// <param name="userName">The login whose password is changed.</param>
        /// <param name="password">The new password.</param>
        public void SetUserPassword(DatabaseDescriptor databaseDescriptor, string userName, string password)
        {
            // Unlike the other public instance methods, this reports failure by throwing: failed
            // assertions, ArgumentException for a blank input and ProvisioningException for an
            // unknown login all reach the caller. The change goes through SMO on a connection
            // opened here.
            databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            Assertion.IsTrue(databaseDescriptor.IsMaster(),
                "SetUserPassword expects a master database descriptor.");

            if (string.IsNullOrWhiteSpace(userName))
                throw new ArgumentException("userName");

            if (string.IsNullOrWhiteSpace(password))
                throw new ArgumentException("password");

            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            {
                connection.Open();

                try
                {
                    var serverConnection = new ServerConnection(connection);

                    try
                    {
                        var server = new Server(serverConnection);

                        var logins = server.Logins;
                        // A null Logins collection counts as the login not existing.
                        var doesUserExist = logins != null && logins.Contains(userName);

                        if (!doesUserExist)
                            throw new ProvisioningException("The user with identity " + userName + " doesn't exist on the SQL server!");

                        var login = server.Logins[userName];

                        // ChangePassword runs inside an explicit transaction on the server
                        // connection; if it throws, CommitTransaction is skipped and the finally
                        // disconnects.
                        serverConnection.BeginTransaction();
                        login.ChangePassword(password);
                        serverConnection.CommitTransaction();
                    }
                    finally
                    {
                        // Disconnect and Close sit in nested finally blocks, so both run even when
                        // the lookup or the change throws; the using then disposes the connection.
                        serverConnection.Disconnect();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        ///     Delete a login.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor for the master database.</param>
        /// <param name="login">Login to delete.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void DeleteLogin(DatabaseDescriptor databaseDescriptor, string login, out string errorMessage)
        {
            // Only SQL-authenticated logins in master.sys.sql_logins are matched, and a missing
            // login is not an error. Database users mapped to the login are left in place.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "DeleteLogin expects a master database descriptor.");

                var sql = string.Format("IF EXISTS (SELECT * from master.sys.sql_logins where name='{0}') DROP LOGIN {1}",
                    QuoteLiteral(login), QuoteIdentifier(login));

                _database.Execute(databaseDescriptor.BuildConnectionString(), sql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on deleting login. {0} Login: '{1}'.", databaseDescriptor.ToLogMessage(), login);
            }
        }

        /// <summary>
        ///     Create a user for a specific database.
        /// </summary>
        /// <param name="databaseDescriptor">Database descriptor for the master database.</param>
        /// <param name="database">Database to create user for.</param>
        /// <param name="user">User to create.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void CreateDatabaseUser(DatabaseDescriptor databaseDescriptor, string database, string user,
            out string errorMessage)
        {
            // The database user gets the same name as the login it maps to, so a login with that
            // name must already exist. Any existing user with that name is dropped first, then
            // recreated and added to db_datareader and db_datawriter, which grant read and write
            // access to all user tables.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "CreateDatabaseUser expects a master database descriptor.");

                var path = databaseDescriptor.BuildConnectionString();

                // Each statement starts with its own USE so it runs in the target database without
                // relying on context left by an earlier call. The user name appears as an escaped
                // literal in the lookup and as a bracketed identifier in DROP USER.
                var sql =
                    $"USE {QuoteIdentifier(database)}; IF EXISTS (SELECT * FROM sys.database_principals WHERE name = '{QuoteLiteral(user)}') DROP USER {QuoteIdentifier(user)}";

                _database.Execute(path, sql);

                sql = $"USE {QuoteIdentifier(database)} CREATE USER {QuoteIdentifier(user)} FOR LOGIN {QuoteIdentifier(user)}";

                _database.Execute(path, sql);

                sql = "USE " + QuoteIdentifier(database) + " exec sp_addrolemember  @rolename='db_datareader', @membername='" + QuoteLiteral(user) +
                      "'";

                _database.Execute(path, sql);

                sql = "USE " + QuoteIdentifier(database) + " exec sp_addrolemember @rolename='db_datawriter', @membername='" + QuoteLiteral(user) + "'";

                _database.Execute(path, sql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on creating database user. {0} Database: '{1}'. Login: '{2}'.",
                    databaseDescriptor.ToLogMessage(), database, user);
            }
        }

        /// <summary>
        ///     Gets the server name of the database server.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database descriptor of the master database.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        /// <returns>Returns the server name</returns>
        [Obsolete("Use GetServerInstanceNameAsync instead.")]
        public string GetServerInstanceName(DatabaseDescriptor masterDatabaseDescriptor, out string errorMessage)
        {
            // @@SERVICENAME returns the instance's service name, for example MSSQLSERVER for a
            // default instance. On failure the result is an empty string with errorMessage set, so
            // only errorMessage tells success from failure.
            var result = string.Empty;

            errorMessage = string.Empty;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                result = _database.RetrieveValue<SqlParameter, string>(
                    masterDatabaseDescriptor.BuildConnectionString(), "SELECT @@SERVICENAME;",
                    new List<SqlParameter>(), () => string.Empty,() => string.Empty, r => string.Empty);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on getting server instance name. Database descriptor: '" +
                                              masterDatabaseDescriptor.ToLogMessage() + "'.");
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Executes the content of a sql script and collects the info messages of the server.
        /// </summary>
        /// <param name="connectionString">Database connection string.</param>
        /// <param name="sqlScriptContent">Content of the sql script.</param>
        /// <returns>An enumerable of info messages.</returns>
        public static IEnumerable<string> ExecuteSqlScript(string connectionString, string sqlScriptContent)
        {
            // Runs the script through SMO's ServerConnection.ExecuteNonQuery, which splits it on
            // GO lines, and collects each info message raised on the connection meanwhile.
            // Exceptions are not caught: they propagate after the finally disconnects and the
            // using disposes the connection.
            var infoMessages = new List<string>();

            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                var serverConnection = new ServerConnection(connection);

                try
                {
                    var server = new Server(serverConnection);

                    // The handler appends to the list captured by this closure. It is attached
                    // just before execution, so only this script's messages are collected. When
                    // execution throws, the detach below is skipped, but the connection is
                    // disposed anyway.
                    SqlInfoMessageEventHandler infoMessageHandler = (sender, eventArgs) => infoMessages.Add(eventArgs.Message);

                    server.ConnectionContext.InfoMessage += infoMessageHandler;

                    server.ConnectionContext.ExecuteNonQuery(sqlScriptContent);

                    server.ConnectionContext.InfoMessage -= infoMessageHandler;

                    // The return sits inside the try, so the finally disconnects before the caller
                    // receives the list.
                    return infoMessages;
                }
                finally
                {
                    serverConnection.Disconnect();
                }
            }
        }

        /// <summary>
        /// Executes a sql script file and collects the info messages of the server.
        /// </summary>
        /// <param name="sqlScriptFileFullName">Sql script file to execute.</param>
        /// <param name="connectionString">Database connection string.</param>
        /// <returns>An enumerable of info messages.</returns>
        public static IEnumerable<string> ExecuteSQLScriptFile(string connectionString, string sqlScriptFileFullName)
        {
            // A missing file fails this assertion before any connection is opened.
            Assertion.IsTrue(File.Exists(sqlScriptFileFullName),
                "Script file: '" + sqlScriptFileFullName + "' does not exist.");

            var script = File.ReadAllText(sqlScriptFileFullName, Encoding.UTF8);

            return ExecuteSqlScript(connectionString, script);
        }

        /// <summary>
        ///     Verifies the specified database backup file.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="backupFilePath">The backup file path.</param>
        /// <param name="databaseName">The database name read from the backup header, otherwise null.</param>
        /// <param name="errorMessage">If verification succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public static BackupFileValidationState VerifyBackupFile(DatabaseDescriptor databaseDescriptor,
            string backupFilePath, out string databaseName, out string errorMessage)
        {
            // Static and without a catch, so exceptions from building the connection, reading the
            // header or verifying reach the caller. The other outcomes are FileNotFound when
            // File.Exists is false, Invalid when the header yields no database name or a check
            // fails, and OkayFoundDatabaseName otherwise.
            var result = BackupFileValidationState.Invalid;

            errorMessage = string.Empty;

            databaseName = null;

            // A null, empty or whitespace-only path is reported as InvalidFilename before any file or
            // server access.
            if (backupFilePath == null || string.Empty == backupFilePath.Trim()) 
            {
                result = BackupFileValidationState.InvalidFilename;
            }
            else if (File.Exists(backupFilePath))
            {
                // File.Exists checks the path from this process, while the header read and the
                // verifications below make the server open the same path, so the file has to be
                // visible at that path to both.
                var backupDevice = new Restore();

                backupDevice.Devices.AddDevice(backupFilePath, DeviceType.File);

                using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
                {
                    var serverConnection = new ServerConnection(connection);

                    try
                    {
                        var server = new Server(serverConnection);

                        // The header holds one row per backup set in the file.
                        var header = backupDevice.ReadBackupHeader(server);

                        // A file with more than one backup set yields several header rows, so
                        // ExtractDatabaseName returns null and the file is reported as Invalid.
                        databaseName = ExtractDatabaseName(header);
                        if (databaseName == null)
                        {
                            result = BackupFileValidationState.Invalid;
                        }
                        else
                        {
                            backupDevice.Database = databaseName;

                            // SqlVerify writes the server's message into errorMessage, so
                            // errorMessage can be non-empty only when this check ran; a failing
                            // SqlVerifyLatest leaves it empty.
                            if (!backupDevice.SqlVerify(server, true, out errorMessage))
                            {
                                result = BackupFileValidationState.Invalid;
                            }
                            else if (!backupDevice.SqlVerifyLatest(server, SqlVerifyAction.VerifyDatabase))
                            {
                                result = BackupFileValidationState.Invalid;
                            }
                            else
                            {
                                result = BackupFileValidationState.OkayFoundDatabaseName;
                            }
                        }
                    }
                    finally
                    {
                        serverConnection.Disconnect();
                    }
                }
            }
            else
            {
                result = BackupFileValidationState.FileNotFound;
            }

            return result;
        }

        /// <summary>
        /// Reads the header of the file at backupFilePath through SMO and returns its highest
        /// Position, which selects the last backup set in the file. Both parameters are typed
        /// object and cast. Exceptions from reading the header are not caught here and reach
        /// Restore's outer catch.
        /// </summary>
        private static int? ProvideDatabaseBackupCount(object databaseDescriptor, object backupFilePath)
        {
        var restoreDetails = new Restore();

        restoreDetails.Devices.AddDevice((string)backupFilePath, DeviceType.File);

        using (var connection = new SqlConnection(DatabaseDescriptorExtensions.BuildConnectionString((DatabaseDescriptor)databaseDescriptor)))
        {
            var serverConnection = new ServerConnection(connection);

            try
            {
                var server = new Server(serverConnection);

                var header = restoreDetails.ReadBackupHeader(server);

                return ExtractMaxPositionValue(header);
            }
            finally
            {
                serverConnection.Disconnect();
            }
        }
        }

        /// <summary>
        /// Takes the largest value in the Position column and converts it to int. Any exception,
        /// for example from a null table or a header without a Position column, is swallowed and
        /// gives null.
        /// </summary>
        private static int? ExtractMaxPositionValue(DataTable header)
        {
            try
            {
                return Convert.ToInt32(DataTableExtensions.AsEnumerable(header).Max(row => row["Position"]));
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Requires exactly one header row with more than nine columns and returns that row's value
        /// at index 9 as a string. A non-string value such as DBNull gives null through the as
        /// cast.
        /// </summary>
        private static string ExtractDatabaseName(DataTable header)
        {
            if (header != null && header.Rows.Count == 1 && header.Rows[0].ItemArray.Length > 9)
            {
                return header.Rows[0].ItemArray[9] as string;
            }
            return null;
        }

        /// <summary>
        /// Adds sysadmin role privilege to specified username
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor for the master database.</param>
        /// <param name="login">Username to assign to sysadmin</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void AddSysAdminRole(DatabaseDescriptor databaseDescriptor, string login, out string errorMessage)
        {
            // Adds an existing login to the sysadmin server role and creates or drops nothing,
            // unlike CreateAdminLogin. The login is escaped as an N'...' literal.
            errorMessage = string.Empty;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "CreateAdminLogin expects a master database descriptor.");

                var path = databaseDescriptor.BuildConnectionString();

                var sql = "sp_addsrvrolemember @loginame = N'" + QuoteLiteral(login) + "', @rolename = N'sysadmin'";

                _database.Execute(path, sql);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on adding admin login. {0} Login: '{1}'.", databaseDescriptor.ToLogMessage(), login);
            }
        }

        /// <summary>
        /// Gets the database file descriptor for a specific database.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor for the master database.</param>
        /// <param name="databaseName">Name of the database to retrieve file paths for.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public DatabaseFileDescriptor GetDatabaseFileDescriptor(DatabaseDescriptor databaseDescriptor, string databaseName, out string errorMessage)
        {
            // Null can come back two ways: with errorMessage set when the query throws, and with
            // errorMessage empty when the database has no matching files, since FirstOrDefault
            // then yields null.
            errorMessage = string.Empty;

            DatabaseFileDescriptor result = null;

            try
            {
                databaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(databaseDescriptor.IsMaster(),
                    "GetDatabaseFileDescriptor expects a master database descriptor.");
                Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);

                // dfp collects the physical paths of data files (type 0 in sys.master_files) and
                // dlp those of log files (type 1); the comma join pairs every data path with every
                // log path. One data file and one log file give one row; two data files give two
                // rows, and only the first is used.
                const string sql = @" with dfp as                                                                                    (
                                                                                                select mf.physical_name as databasefilepath 
                                                    from sys.master_files mf inner join sys.[databases] d on mf.[database_id] = d.[database_id]
                                    where d.[name] = @Database AND type = 0                                                  
                                                                                    ), dlp as                                                                                      (
                                                                                                select mf.physical_name as databaselogfilepath 
                                                 from sys.master_files mf inner join sys.[databases] d on mf.[database_id] = d.[database_id]
                                    where d.[name] = @Database AND type = 1                                                  
                ) 
                select dfp.databasefilepath, dlp.databaselogfilepath 
                                           from   dfp, dlp                                                                               ";


                result = _database.Query(databaseDescriptor.BuildConnectionString(),
                        sql, new List<SqlParameter>
                        {
                            new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 255, Value = databaseName}
                        }, @record => new DatabaseFileDescriptor { DatabaseFilePath = (string)@record["databasefilepath"], DatabaseLogFilePath = (string)@record["databaselogfilepath"] }).FirstOrDefault();
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on getting database file descriptor. {0} Database: '{1}'.",
                    databaseDescriptor.ToLogMessage(), databaseName);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Determines whether a particular server role contains a specific username.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The database we connect to (to perform the checks).</param>
        /// <param name="userName">The user name.</param>
        /// <param name="expectedServerRoleDescriptor">The sys admin server role</param>
        /// <param name="errorMessage">In case the check fails, error message contains additional information.</param>
        public bool? DoesUserHaveSqlServerRole(DatabaseDescriptor masterDatabaseDescriptor, string userName, SqlServerRoleDescriptor expectedServerRoleDescriptor, out string errorMessage)
        {
            // Three-state result: true when IS_SRVROLEMEMBER returns 1, false for 0, and null when
            // it returns NULL, which the server does for an unknown role or login. An exception
            // also gives false, so false together with a non-empty errorMessage means the check
            // failed.
            errorMessage = string.Empty;

            bool? result;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                // Only null or empty names are rejected here; a whitespace-only name is passed on
                // to the query.
                Assertion.NotNullOrEmpty(userName, () => userName);
                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(),
                    "CheckServerRolesOfUser expects a master database descriptor.");

                string roleName = expectedServerRoleDescriptor.ToSqlServerRoleName();

                var value = _database.RetrieveValue<SqlParameter, int?>(masterDatabaseDescriptor.BuildConnectionString(),
                    "SELECT IS_SRVROLEMEMBER(@Role, @UserName);",
                    new List<SqlParameter> { new SqlParameter { ParameterName = "Role", DbType = DbType.String, Size = 255, Value = roleName },
                        new SqlParameter { ParameterName = "UserName", DbType = DbType.String, Size = 255, Value = userName } },
                    () => null, () => null, r => null);
                // A value of 0 gives false; a missing value skips the comparison and gives null.
                result = value.HasValue ? value == 1 : null as bool?;
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage(
                    "Error on checking server roles of user: '{0}' Database descriptor: '{1}'.", userName,
                    masterDatabaseDescriptor.ToLogMessage());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified user has a specific server role.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">The database we connect to (to perform the checks).</param>
        /// <param name="expectedServerRoleDescriptor">The sys admin server role</param>
        /// <param name="errorMessage">Error message.</param>
        public bool DoesUserHaveSqlServerRole(DatabaseDescriptor masterDatabaseDescriptor, SqlServerRoleDescriptor expectedServerRoleDescriptor, out string errorMessage)
        {
            // Checks the login of the connection itself, because IS_SRVROLEMEMBER called with only
            // a role tests the current login. Restore uses this overload and relies on its
            // errorMessage to tell a failed check from a missing role.
            errorMessage = string.Empty;

            bool result;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "CheckServerRolesOfUser expects a master database descriptor.");

                string roleName = expectedServerRoleDescriptor.ToSqlServerRoleName();

                    // Only a returned 1 counts as membership; any other value gives false.
                    result = _database.RetrieveValue<SqlParameter, int>(masterDatabaseDescriptor.BuildConnectionString(),
                        "SELECT IS_SRVROLEMEMBER(@Role);",
                        new List<SqlParameter>
                        {
                            new SqlParameter {ParameterName = "Role", DbType = DbType.String, Size = 255, Value = roleName}
                        }, () => 0, () => 0, r => 0) == 1;
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on checking server roles. Database descriptor: '" + masterDatabaseDescriptor.ToLogMessage() + "'.");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Restore database file location.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Database connection information.</param>
        /// <param name="backupLocationDescriptor">Location of the database backup file.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>The source database descriptor when method succeeds, otherwise null</returns>
        public SourceDatabaseDescriptor GetSourceDatabaseDescriptorFromBackupFile(DatabaseDescriptor masterDatabaseDescriptor, TransferLocationDescriptor backupLocationDescriptor, out string errorMessage)
        {
            // Lists the logical files stored in the backup with RESTORE FILELISTONLY and keeps one
            // data (D) name and one log (L) name. Restore uses logical names like these as the
            // sources of its MOVE clauses.
            errorMessage = string.Empty;

            string logicalDataFileName;

            string logicalLogFileName;

            SourceDatabaseDescriptor result;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
                backupLocationDescriptor.Assert();

                // The server opens this path while running RESTORE FILELISTONLY, so it must be
                // valid from the server's side.
                string backupFile = backupLocationDescriptor.FullPathAndFileName;

                var masterConnectionString = masterDatabaseDescriptor.BuildConnectionString();

                const string sql = "restore filelistonly from disk = @BackupFile ";
                var listData = _database.Query(masterConnectionString,
                    sql, new List<SqlParameter>()
                    { new SqlParameter()
                        {
                            ParameterName = "BackupFile",
                            DbType =  DbType.String,
                            Size = 255,
                            Value = backupFile
                        }},
                    record => new {LogicalName = (string)record["LogicalName"], Type = (string)record["Type"]});

                // Single demands exactly one row of each type: a backup with no data file or with
                // two data files throws InvalidOperationException, which ends as errorMessage with
                // a null result. Rows of other types are ignored, and type letters are compared
                // case-insensitively.
                logicalDataFileName = listData.Single(x => String.Equals(x.Type, "D", StringComparison.InvariantCultureIgnoreCase)).LogicalName;
                logicalLogFileName = listData.Single(x => String.Equals(x.Type, "L", StringComparison.InvariantCultureIgnoreCase)).LogicalName;

                result = new SourceDatabaseDescriptor(logicalDataFileName, logicalLogFileName);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on getting source database descriptor. {0} Database backup file location: '{1}'.", masterDatabaseDescriptor.ToLogMessage(), backupLocationDescriptor.ToLogMessage());

                result = null;
            }
            
            return result;
        }

        /// <summary>
        /// Sets a database to single user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">A database descriptor for the master database.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void SetToSingleUserMode(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, out string errorMessage)
        {
            // The ALTER is built on the server with QUOTENAME and runs only when DB_ID finds the
            // database, so a missing database is skipped without error. WITH ROLLBACK IMMEDIATE
            // rolls back other sessions' open transactions and disconnects them.
            errorMessage = string.Empty;
            
            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "SetToSingleUserMode expects a master database descriptor.");
                Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);

                var sql = "DECLARE @Sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@Database) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE'; IF DB_ID(@Database) IS NOT NULL EXECUTE(@Sql)";

                _database.Execute(masterDatabaseDescriptor.BuildConnectionString(), 
                    sql, new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 255, Value = databaseName}
                    });
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on setting Database: '{1}' to single user mode. {0} ..", masterDatabaseDescriptor.ToLogMessage(), databaseName);
            }
        }

        /// <summary>
        /// Sets a database to multi user mode.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">A database descriptor for the master database.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="errorMessage">If the actions succeeds errorMessage is string.empty, otherwise contains an error message.</param>
        public void SetToMultiUserMode(DatabaseDescriptor masterDatabaseDescriptor, string databaseName, out string errorMessage)
        {
            // Reverses SetToSingleUserMode under the same DB_ID guard, so it does nothing for a
            // missing database; Restore calls it from its finally block.
            errorMessage = string.Empty;

            try
            {
                masterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);

                Assertion.IsTrue(masterDatabaseDescriptor.IsMaster(), "SetToMultiUserMode expects a master database descriptor.");
                Assertion.NotNullOrWhiteSpace(databaseName, () => databaseName);

                var sql = "DECLARE @Sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@Database) + N' SET MULTI_USER WITH ROLLBACK IMMEDIATE'; IF DB_ID(@Database) IS NOT NULL EXECUTE(@Sql)";

                _database.Execute(masterDatabaseDescriptor.BuildConnectionString(),
                    sql, new List<SqlParameter>
                    {
                        new SqlParameter {ParameterName = "Database", DbType = DbType.String, Size = 255, Value = databaseName}
                    });
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on setting Database: '{1}' to multi user mode. {0} ..", masterDatabaseDescriptor.ToLogMessage(), databaseName);
            }
        }

        /// <summary>
        /// Wraps a name in square brackets for use as a T-SQL identifier and doubles each closing
        /// bracket inside it; null becomes []. For example, a]b becomes [a]]b].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL string; callers add
        /// the quotes and any N prefix themselves. Null becomes empty, and it's becomes it''s.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
