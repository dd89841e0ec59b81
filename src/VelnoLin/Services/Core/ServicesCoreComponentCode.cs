namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Provides the component-part of all Services component codes.
    /// These codes attempt to express the "basement" subdomain currently encountered when validation errors occur
    /// or to otherwise uniquely pinpoint an error observable by a human (e.g. UI and log messages).
    /// </summary>
    public static class ServicesCoreComponentCode
    {
        /// <summary>
        /// ServicesCore -  0
        /// </summary>
        public const int Response = 0;
    }
}
