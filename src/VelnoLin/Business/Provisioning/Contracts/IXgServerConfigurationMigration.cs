/*
 * Migration tool, old and new paths, database user and password, master station and its data path.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IXgServerConfigurationMigration
  {
    string MigrationTool { get; }
    string NewSidexisPath { get; }
    string OldSidexisPath { get; }
    string XgDatabaseUser { get; }
    string XgDatabasePassword { get; }
    string MasterStation { get; }
    string MasterDataPath { get; }
  }
}
