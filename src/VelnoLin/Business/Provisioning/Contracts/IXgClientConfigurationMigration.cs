/*
 * Migration tool path, data path, old and new install paths, and a legacy database descriptor.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IXgClientConfigurationMigration
  {
    string MigrationTool { get; }
    string PdataPath { get; }
    string NewSidexisPath { get; }
    string OldSidexisPath { get; }
    DatabaseDescriptor LegacyDatabaseDescriptor { get; }
  }
}
