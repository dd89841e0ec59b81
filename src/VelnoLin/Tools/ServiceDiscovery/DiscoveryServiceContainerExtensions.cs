using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.ServiceDiscovery;

/// <summary>
/// DI container extensions for setting up Discovery Service.
/// </summary>
public static class DiscoveryServiceContainerExtensions
{
    /// <summary>
    /// Registers a discovery service endpoint with the container.
    /// </summary>
    public static void RegisterDiscoveryServiceEndpoint<T>(this IFenterixContainer container) where T : class, IEndpointInfoProvider
    {
        container.Register<T>();
        // Resolving here requires IDiscoveryServiceRegistrar to be registered already; registering
        // T first lets the container build the instance that is handed over.
        container.Resolve<IDiscoveryServiceRegistrar>().RegisterEndpointInfo(container.Resolve<T>());
    }
}
