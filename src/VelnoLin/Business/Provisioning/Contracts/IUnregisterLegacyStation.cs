/*
 * Station name, a master-station flag, and the database descriptor to remove it from.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IUnregisterLegacyStation
  {
    DatabaseDescriptor DatabaseDescriptor { get; }
    string StationName { get; }
    bool IsMasterStation { get; }
  }
}
