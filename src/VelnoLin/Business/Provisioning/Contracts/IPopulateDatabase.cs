/*
 * Read-only inputs for running a script against a database: master and target descriptors, target
 * and supported versions, script path, instance and database names.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IPopulateDatabase
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; }

    DatabaseDescriptor TargetDatabaseDescriptor { get; }

    VersionDescriptor TargetVersion { get; }
    List<VersionDescriptor> SupportedVersions { get; }

    string ScriptFilePath { get; }
    string FullyQualifiedInstanceName { get; }
    string Database { get; }
  }
}
