/*
 * Names the share to delete and the host it lives on.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDeleteSqlServerBackupShare
  {
    string HostName { get; }
    string ShareName { get; }
  }
}
