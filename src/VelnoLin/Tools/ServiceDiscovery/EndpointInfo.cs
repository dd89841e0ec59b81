/*
 * Holds the details of one discovered service endpoint as an immutable value. The constructor
 * copies its seven arguments into readonly fields, and read-only properties return them unchanged.
 */
using System;

namespace VelnoLin.Tools.ServiceDiscovery
{
    /// <summary>
    /// Serializable lets runtime serializers that honour the attribute copy the private fields.
    /// </summary>
    [Serializable]
    public class EndpointInfo
    {
        private readonly bool isHttpsEnabled;
private readonly Guid staticServiceGuid;
private readonly string serviceName;

private readonly string productVersion;

private readonly string description;

private readonly string url;

private readonly string apiVersion;

        /// <summary>
        /// Arguments are stored as given, with no null or format checks, so a null string comes
        /// back unchanged from its property.
        /// </summary>
        public EndpointInfo(bool isHttpsEnabled, Guid staticServiceGuid, string serviceName, string productVersion, string description, string url, string apiVersion)
        {
            this.isHttpsEnabled = isHttpsEnabled;
            this.staticServiceGuid = staticServiceGuid;
            this.serviceName = serviceName;
            this.productVersion = productVersion;
            this.description = description;
            this.url = url;
            this.apiVersion = apiVersion;
        }
		

		public bool IsHttpsEnabled => isHttpsEnabled;

		public Guid StaticServiceGuid => staticServiceGuid;

		public string ServiceName => serviceName;

		public string ProductVersion => productVersion;

		public string Description => description;

		public string Url => url;

		public string ApiVersion => apiVersion;
    }
}
