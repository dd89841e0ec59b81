/*
 * Declares one method for registering a provider of endpoint information.
 */
namespace VelnoLin.Tools.ServiceDiscovery;

public interface IDiscoveryServiceRegistrar
{
    void RegisterEndpointInfo(IEndpointInfoProvider endpointInfoProvider);
}
