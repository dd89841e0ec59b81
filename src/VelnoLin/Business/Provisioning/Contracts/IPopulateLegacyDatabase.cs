/*
 * Like IPopulateDatabase without any version information; the script is given as a path including
 * its file name.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IPopulateLegacyDatabase
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; }

    DatabaseDescriptor TargetDatabaseDescriptor { get; }

    string ScriptFilePathAndName { get; }
    string FullyQualifiedInstanceName { get; }
    string Database { get; }
  }
}
