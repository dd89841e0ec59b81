/*
 * Backup file path, a maximum SQL Server version, and a default database name.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IIsValidSqlServerBackupFile
  {
    string AbsoluteFilePath { get; }
    int MaxSqlServerVersion { get; }
    string DefaultDatabaseName { get; }
  }
}
