namespace VelnoLin.Tools.ServiceDiscovery.Types;

/// <summary>
/// Classification of protocol types
/// </summary>
public enum ServiceType
{
    /// <summary>
    /// Undefined is first, so an unset category defaults to it.
    /// </summary>
    Undefined,

    Acquisition,

    MetaData,

    YouNameIt
}
