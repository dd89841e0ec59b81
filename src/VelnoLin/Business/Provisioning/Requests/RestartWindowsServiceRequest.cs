using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests;

/// <summary>
/// Represents a business model used by job actions, which are feeding the request to an
/// implementation of <see cref="T:VelnoLin.Services.ProvisioningService.Contracts.IRestartWindowsServiceService" />.
/// </summary>
/// <remarks>Changes to the request may affect the execution of server provisioning activities.</remarks>
public class RestartWindowsServiceRequest : IActionRequest, IRestartWindowsService
{
    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="serviceName">
    /// Gets the name of the Windows Service to restart.
    /// </param>
    /// <param name="waitPeriod">
    /// Gets the period in seconds, to wait after stopping the Windows Service.
    /// </param>
    public RestartWindowsServiceRequest(
      string serviceName,
      int waitPeriod)
    {
        // The name is stored as given, with no null or empty check. A missing service name
        // surfaces only when the restart service tries to resolve it. Both values are get-only, so
        // a request cannot be retargeted after construction.
        this.ServiceName = serviceName;
        // WaitPeriod is in seconds and is not range-checked, so zero and negative values pass
        // through unchanged. For example, a value of 30 means a 30-second pause after the stop and
        // before the start, if the consumer honours the unit.
        this.WaitPeriod = waitPeriod;
    }

    /// <summary>Gets the name of the Windows Service to restart.</summary>
    public string ServiceName { get; }

    /// <summary>
    /// Gets the period in seconds, to wait after stopping the Windows Service.
    /// </summary>
    public int WaitPeriod { get; }

    /// <summary>
    /// Returns a string which can be used to log messages containing information about this request.
    /// </summary>
    public string ToLogMessageInternal()
    {
        // The cast binds the call to the IRestartWindowsService log overload, so the service name
        // and wait period appear in the message.
        return LogMessageExtensions.ToLogMessageInternal((IRestartWindowsService)this);
    }
}
