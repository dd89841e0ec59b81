/*
 * Declares one method that builds and returns an EndpointInfo value.
 */
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.ServiceDiscovery;

public interface IEndpointInfoProvider
{
    EndpointInfo TryBuildEndpointInfo();
}
