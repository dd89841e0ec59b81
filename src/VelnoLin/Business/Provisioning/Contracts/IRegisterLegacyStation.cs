/*
 * Station name with its data and master data paths, plus the database descriptor it is registered
 * against.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRegisterLegacyStation
  {
    DatabaseDescriptor DatabaseDescriptor { get; }
    string StationName { get; }
    string DataPath { get; }
    string MasterDataPath { get; }
  }
}
