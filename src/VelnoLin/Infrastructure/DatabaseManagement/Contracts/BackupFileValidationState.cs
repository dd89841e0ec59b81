namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines the state of a backup file content check.
    /// </summary>
    public enum BackupFileValidationState
    {
        /// <summary>
        /// If the backup file is valid.
        /// </summary>
        IsValid,
        /// <summary>
        /// The file could not be read or its content is invalid.
        /// </summary>
        InvalidFilename,
        /// <summary>
        /// If the file does not exist at the path lookup.
        /// </summary>
        FileNotFound,
        /// <summary>
        /// The database content could not be evaluated.
        /// </summary>
        DatabaseNotFound,
        /// <summary>
        /// The database name could not be evaluated.
        /// </summary>
        DatabaseNameNotFound,
        /// <summary>
        /// The version of the database is not compatible to the sql server version of the target system.
        /// </summary>
        IllegalSqlServerVersion,
        /// <summary>
        /// The backup file could not be verified or holds no single backup set.
        /// </summary>
        Invalid,
        /// <summary>
        /// The file is no SQL Server backup, or one of a newer SQL Server version than allowed.
        /// </summary>
        FileHasInvalidSignature,
        /// <summary>
        /// The file is a Sybase proxy backup, which cannot be restored.
        /// </summary>
        SybaseProxyBackupFile,
        /// <summary>
        /// The backup was verified and the name of its database was read.
        /// </summary>
        OkayFoundDatabaseName,
        /// <summary>
        /// The backup is valid but names no database, so the default name is used.
        /// </summary>
        OkayCouldNotFindDatabaseName,
    }
}
