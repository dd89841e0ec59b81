namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    /// <summary>
    /// Used by a client with incomplete or no results for a particular
    /// service type. It is an OPTIONAL string attribute,
    /// with default value = Undefined.
    ///
    /// A value of 'Refresh' instructs a service
    /// to return "new" services that were not previously
    /// uploaded.
    ///
    /// A value of 'Full' instructs a service
    /// to clear pending sessions for a client
    /// and upload a full-list of all instances
    /// of the specified service type.
    /// </summary>
    public enum DiscoveryRequestType
    {
        /// <summary>
        /// Undefined stays first as the zero value, matching the documented default for an omitted
        /// attribute. Refresh and Full follow.
        /// </summary>
        Undefined,
        Refresh,
        /// <summary>
        /// Refresh returns only unsent services, while Full clears pending sessions and sends
        /// everything.
        /// </summary>
        Full
    }
}
