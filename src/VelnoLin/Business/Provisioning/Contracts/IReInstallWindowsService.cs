using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;

namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// This interface specifies those characteristics for a descriptors of a
  /// <see cref="Steps.ReInstallWindowsService"/> step.
  /// </summary>
  public interface IReInstallWindowsService
  {
    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    string ServiceName { get; }

    /// <summary>
    /// Gets the file path of the service.
    /// </summary>
    string Executable { get; }

    /// <summary>
    /// Gets the user name for the service.
    /// </summary>
    string User { get; }

    /// <summary>
    /// Gets the password for the user.
    /// </summary>
    string Password { get; }

    /// <summary>
    /// Gets the root URL there the service offers its functionality.
    /// </summary>
    string RootUrl { get; }

    /// <summary>
    /// Gets the URL of Microsoft SQL Server.
    /// </summary>
    /// <value>The SQL server URL.</value>
    string SqlServer { get; }

    /// <summary>
    /// Gets the name of the instance of Microsoft SQL Server.
    /// </summary>
    string SqlServerInstanceName { get; }

    /// <summary>
    /// Gets the timeout in seconds for the uninstallation of the service.
    /// </summary>
    int ServiceUninstallTimeOutInSec { get; }

    /// <summary>
    /// Gets the service display name.
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Gets the <see cref="ServiceRestartDescriptor"/> used when re-installing the Windows service.
    /// </summary>
    ServiceRestartDescriptor ServiceRestartDescriptor { get; }
  }
}
