/*
 * Only the destination directory is specified for this restore.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRestoreLegacyFolder
  {
    string DestinationDirectory { get; }
  }
}
