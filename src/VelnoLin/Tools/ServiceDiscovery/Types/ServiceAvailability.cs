namespace VelnoLin.Tools.ServiceDiscovery.Types;

/// <summary>
/// Identifies if a service is available or not.
/// </summary>
public enum ServiceAvailability
{
    /// <summary>
    /// The service availibility is undefined.
    /// </summary>
    Undefined,
    /// <summary>
    /// The service service is available.
    /// </summary>
    Available,
    /// <summary>
    /// The service is offline or otherwise unavailable.
    /// </summary>
    Unavailable
}
