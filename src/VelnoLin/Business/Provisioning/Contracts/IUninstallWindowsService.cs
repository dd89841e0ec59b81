namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// This interface specifies those characteristics for a descriptors of a
  /// <see cref="Steps.UninstallWindowsService"/> step.
  /// </summary>
  public interface IUninstallWindowsService
  {
    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    string ServiceName { get; }

    /// <summary>
    /// Gets the timeout in seconds for the uninstallation of the service.
    /// </summary>
    int ServiceUninstallTimeOutInSec { get; }
  }
}
