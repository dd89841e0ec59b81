using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelnoLin.Tools.ServiceDiscovery
{
  /// <summary>
  /// Used when no hub is configured: every call fails and nothing is sent.
  /// </summary>
  public class NoDSHubServiceRegistration : IDSHubServiceRegistration
  {
    /// <summary>
    /// Event for DSHub connected event
    /// </summary>
    public event EventHandler<DSHubConnectionModeChangedEventArgs> DSHubConnectionModeChanged;

    public bool DeregisterEndpointsFromDSHub(ICollection<EndpointInfo> servicesToDeregister)
    {
      // Always false, even for an empty list, unlike the mocked variant.
      return false;
    }

    public Task<bool> RegisterEndpointsAtDSHubAsync(ICollection<EndpointInfo> servicesToRegister, Guid instanceId, string instanceName)
    {
      // Runs on the thread pool only to return an already-known false.
      return Task.Run(() => false);
    }

    /// <summary>
    /// Raise event for DSHub connected event
    /// </summary>
    /// <param name="isConnected">Connected if true</param>
    protected void RaiseDSHubConnectionModeChanged(bool isConnected)
    {
      DSHubConnectionModeChanged?.Invoke(this, new DSHubConnectionModeChangedEventArgs(isConnected));
    }
  }
}
