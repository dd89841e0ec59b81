/*
 * Like IIsValidSqlServerBackupFile, but a database descriptor takes the place of the version
 * limit.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IIsValidSqlServerBackupFileDeep
  {
    string AbsoluteFilePath { get; }
    DatabaseDescriptor DatabaseDescriptor { get; }
    string DefaultDatabaseName { get; }
  }
}
