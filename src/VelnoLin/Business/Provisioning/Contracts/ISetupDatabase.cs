/*
 * Database name and owner login, plus read-only collections of user adjustments and user names to
 * drop, alongside the master database descriptor.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISetupDatabase
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; }

    string DatabaseName { get; }
    string DatabaseOwnerLoginName { get; }

    IReadOnlyCollection<SetupDatabaseUserDescriptor> DatabaseUserAdjustmentDescriptors { get; }
    IReadOnlyCollection<string> UserDropDescriptors { get; }
  }
}
