/*
 * Discovery file path plus a server name and port.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IWriteServiceDiscoveryFile
  {
    string DiscoveryFile { get; }
    string Server { get; }
    int Port { get; }
  }
}
