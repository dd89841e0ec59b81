using System.Runtime.CompilerServices;
using VelnoLin.Tools.ServiceDiscovery.Extensions;

namespace VelnoLin.Tools.ServiceDiscovery;

public interface IEndpointInfoProvider
{
    /// <summary>
    /// The Try prefix signals that building may not yield a complete endpoint.
    /// </summary>
    EndpointInfo TryBuildEndpointInfo();
}
