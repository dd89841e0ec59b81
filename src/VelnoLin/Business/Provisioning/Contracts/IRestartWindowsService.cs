/*
 * Names the service to restart and a wait period.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRestartWindowsService
  {
    string ServiceName { get; }

    int WaitPeriod { get; }
  }
}
