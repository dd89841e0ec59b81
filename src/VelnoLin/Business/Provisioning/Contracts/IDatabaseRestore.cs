/*
 * Settable descriptor for a restore, shaped like the backup contract but naming the restored
 * database instead; ILegacyDatabaseRestore extends it.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDatabaseRestore
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    TransferLocationDescriptor SourceLocation { get; set; }
    TransferLocationDescriptor TargetLocation { get; set; }

    SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

    string RestoreDatabaseName { get; set; }
  }
}
