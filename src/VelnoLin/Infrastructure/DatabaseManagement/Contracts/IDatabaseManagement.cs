using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for managing database content.
    /// </summary>
    public interface IDatabaseManagement
    {
        /// <summary>
        /// Creates a backup from a database on a certain sql server or network share and returns a <see cref="TransferLocationDescriptor"/> instance referencing the backup.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Specifies a descriptor for the master database containing the rights to execute the backup.</param>
        /// <param name="backupControlSet">Specifies an instance of <see cref="BackupControlSet"/> holding information about backup execution state.
        /// If the backup does not work, the restart job control values can be found her. If value for "NumberOfBackupAttempts" was provided
        /// while creation the backup will be retryed for number of backup attempts times on failed attempts.
        /// </param>
        /// <param name="databaseToBackup">Specifies the database that will be backed up.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        /// <returns>Returns a location descriptor for the created backup.</returns>
        TransferLocationDescriptor Backup(DatabaseDescriptor masterDatabaseDescriptor, BackupControlSet backupControlSet, string databaseToBackup, out string errorMessage);
        /// <summary>
        /// Checks wether a database exists on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database might be existing.</param>
        /// <param name="databaseToVerify">Specifies the database name that will be checked.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        /// <returns>Returns true if the database exists, otherwise false.</returns>
        [Obsolete("Please use DoesDatabaseExistAsync() instead.")]
        bool DoesDatabaseExist(DatabaseDescriptor databaseDescriptor, string databaseToVerify, out string errorMessage);
        /// <summary>
        /// Checks wether a table exists in the database given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor in which the table might be existing.</param>
        /// <param name="table">Specifies the table name that will be checked.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        /// <returns>Returns true if the table exists, otherwise false.</returns>
        bool DoesDatabaseTableExist(DatabaseDescriptor databaseDescriptor, string table, out string errorMessage);
        /// <summary>
        /// Creates an administrative login on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Specifies descriptor for the master database containing the rights to create the administrative login instance.</param>
        /// <param name="login">Specifies the name for the login to be created.</param>
        /// <param name="password">Specifies the password to which the login and the password are linked.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void CreateAdminLogin(DatabaseDescriptor masterDatabaseDescriptor, string login, string password, out string errorMessage);
        /// <summary>
        /// Creates a database on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database will be created.</param>
        /// <param name="database">Specifies the name of the database that will be created.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void CreateDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage);
        /// <summary>
        /// Creates a database user on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database will be created.</param>
        /// <param name="database">Specifies the name of the database on which the user will be created.</param>
        /// <param name="user">Specifies the name of the user that will be created.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void CreateDatabaseUser(DatabaseDescriptor databaseDescriptor, string database, string user, out string errorMessage);
        /// <summary>
        /// Creates a standard login on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database will be created.</param>
        /// <param name="login">Specifies the name for the login to be created.</param>
        /// <param name="password">Specifies the password to which the login and the password are linked.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void CreateStandardLogin(DatabaseDescriptor databaseDescriptor, string login, string password, out string errorMessage);
        /// <summary>
        /// Deletes a database on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database will be deleted.</param>
        /// <param name="database">Specifies the name of the database that will be deleted.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void DeleteDatabase(DatabaseDescriptor databaseDescriptor, string database, out string errorMessage);
        /// <summary>
        /// Deletes a user on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which resides the database with the user.</param>
        /// <param name="login">Specifies the name for the user that will be deleted.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void DeleteLogin(DatabaseDescriptor databaseDescriptor, string login, out string errorMessage);
        /// <summary>
        /// Executes an arbitrary database script on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the script will be run.</param>
        /// <param name="script">Specifies the script that should be executed.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void ExecuteScript(DatabaseDescriptor databaseDescriptor, string script, out string errorMessage);
        /// <summary>
        /// Executes a sql script file on the given data source and database and writes the output to a log file.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Specifies a descriptor for the master database containing the rights to execute the script.</param>
        /// <param name="sqlScriptFileFullName">Specifies the full name of the sql script file that should be executed.</param>
        /// <param name="logFileFullName">Specifies the full name of the log file.</param>
        /// <param name="dataSource">Specifies the data source on which the script will be run.</param>
        /// <param name="databaseName">Specifies the name of the database on which the script will be run.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void ExecuteSqlScript(DatabaseDescriptor masterDatabaseDescriptor, string sqlScriptFileFullName, string logFileFullName, string dataSource, string databaseName, out string errorMessage);
        /// <summary>
        /// Gets the name of the actual sql server instance as named sql server instance or empty string for default sql server instance.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">Specifies a database descriptor on which the name of the server instance is based on.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        /// <returns>Returns the name of the sql server instance on which the provided database descriptor is pointing. If the server instance is default, an empty string will be returned.</returns>
        string GetServerInstanceName(DatabaseDescriptor masterDatabaseDescriptor, out string errorMessage);
        /// <summary>
        /// Restores a database on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database should be restored.</param>
        /// <param name="backupControlSet">Specifies an instance of <see cref="BackupControlSet"/> holding information about restore execution state.</param>
        /// <param name="databaseToRestore">Specifies the name of the database that will be restored.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void Restore(DatabaseDescriptor databaseDescriptor, BackupControlSet backupControlSet, string databaseToRestore, out string errorMessage);
        /// <summary>
        /// Sets the default database on the defined sql server instance given by a database descriptor instance and a specific database name and linked login name.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the database will be created.</param>
        /// <param name="database">Specifies the name of the database that will be created.</param>
        /// <param name="login">Specifies the loginname to which the default database will be set.</param>
        /// <param name="errorMessage">Specifies an error if it occurred.</param>
        void SetDefaultDatabaseForLogin(DatabaseDescriptor databaseDescriptor, string database, string login, out string errorMessage);
        /// <summary>
        /// Sets the password of a user on the defined sql server instance given by a database descriptor instance.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor on which the user resides.</param>
        /// <param name="userName">Specifies the name of the user whose password will be set.</param>
        /// <param name="password">Specifies the new password of the user.</param>
        void SetUserPassword(DatabaseDescriptor databaseDescriptor, string userName, string password);
    }
}
