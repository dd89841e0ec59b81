/*
 * Identifies the scheduled task to delete by its name alone.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDeleteWindowsTask
  {
    string Name { get; }
  }
}
