/*
 * Counts a backup as recognised when its header began with either known marker, whatever the later
 * parsing found.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    public static class SqlServerBackupFileInfoExtensions
    {
        public static bool IsSqlServerBackupFile(this SqlServerBackupFileInfo backupFileInfo)
            => backupFileInfo.SqlServerBackupFileType != SqlServerBackupFileType.UNKNOWN;
    }
}
