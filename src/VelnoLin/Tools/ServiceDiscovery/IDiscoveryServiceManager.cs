using System.Security;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;

namespace VelnoLin.Tools.ServiceDiscovery;

/// <summary>
/// Allows a service to announce its existance to the network,
/// publishing connection details about itself.
///
/// It also allows a service to listen for other services,
/// and resolve that services connection-details.
/// </summary>
public interface IDiscoveryServiceManager
{
    /// <summary>
    /// Called by a service manage publish the current list of EndpointInfos
    /// to the other services in the network.
    ///
    /// This can be called once a service is fully up and ready
    /// or if new services are added to an existing service.
    /// </summary>
    void Publish();

    /// <summary>
    /// Unpublished the latest list of EndpointInfos
    /// to the other services in the network.
    /// This is normally called when the service is shutting down
    /// after having called 'Publish'.
    /// </summary>
    void Unpublish();
    /// <summary>
    /// Runs a discovery service that will respond
    /// to Request or OnStartUp messages from other servers.
    /// </summary>
    void StartDiscoveryHost(int listenOnPort);
    /// <summary>
    /// Shuts down the host service and
    /// stops responding to network discovery messages.
    /// </summary>
    void StopDiscoveryHost();
}
