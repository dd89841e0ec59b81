using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoLin.Tools.ServiceDiscovery
{
  /// <summary>
  /// A true result means the hub accepted the call; implementations shown also return true for an
  /// empty list.
  /// </summary>
  public interface IDSHubServiceRegistration
  {
    /// <summary>
    /// Indicates this library should send the service registration to remote DSHub
    /// </summary>
    /// <param name="servicesToRegister">Services to register at DSHub</param>
    /// <param name="instanceId">Service instance ID guid</param>
    /// <param name="instanceName">Service instance name</param>
    /// <returns>
    /// Returns true if registration successful
    /// </returns>
    Task<bool> RegisterEndpointsAtDSHubAsync(ICollection<EndpointInfo> servicesToRegister, Guid instanceId, string instanceName);

    /// <summary>
    /// Indicates this library should remove the service registration remotely to remote DSHub
    /// </summary>
    /// <param name="servicesToDeregister">Services to deregister at DSHub</param>
    bool DeregisterEndpointsFromDSHub(ICollection<EndpointInfo> servicesToDeregister);

    /// <summary>
    /// Event for DSHub connected event
    /// </summary>
    event EventHandler<DSHubConnectionModeChangedEventArgs> DSHubConnectionModeChanged;
  }
}
