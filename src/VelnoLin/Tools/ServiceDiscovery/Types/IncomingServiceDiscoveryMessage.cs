/*
 * Adds a message version to the discovery message for messages that arrive from elsewhere. The
 * version is serialized by enum name, not by number. When the JSON leaves it out, the version
 * stays V1, because the parameterless constructor keeps the field initializer's value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    public class IncomingServiceDiscoveryMessage : ServiceDiscoveryMessage
    {
        private DiscoveryMessageVersion _discoveryMessageVersion = DiscoveryMessageVersion.V1;

        public IncomingServiceDiscoveryMessage(
            DiscoveryMessageType discoveryMessageType,
            string serverName,
            string ipAddress,
            List<EndpointInfo> endpoints,
            DiscoveryMessageVersion discoveryMessageVersion) : base(discoveryMessageType, serverName, ipAddress, endpoints)
        {
            _discoveryMessageVersion = discoveryMessageVersion;
        }
        public IncomingServiceDiscoveryMessage() { }

        [JsonConverter(typeof(StringEnumConverter))]
        public DiscoveryMessageVersion MessageVersion
        {
            get => _discoveryMessageVersion;
            set => _discoveryMessageVersion = value;
        }
    }
}
