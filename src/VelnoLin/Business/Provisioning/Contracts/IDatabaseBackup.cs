/*
 * Settable descriptor for a database backup: master database connection, source and target
 * transfer locations, source database and the backup's name.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDatabaseBackup
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    TransferLocationDescriptor SourceLocation { get; set; }
    TransferLocationDescriptor TargetLocation { get; set; }

    SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

    string BackupDatabaseName { get; set; }
  }
}
