/*
 * Carries one discovery announcement: the message type, the sending server's name and IP address,
 * its endpoint list and a timestamp. The full constructor chains to the parameterless one and then
 * overwrites the endpoint list. It also stamps the current UTC time, while the parameterless path
 * leaves TimeStamp at DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelnoLin.Tools.ServiceDiscovery.Types
{
    public class ServiceDiscoveryMessage
    {
        private DiscoveryMessageType _discoveryMessageType;
        private string _ipAdress;
        private string _serverName;
        private List<EndpointInfo> _endpoints;
        private DateTime _timeStamp;

        public ServiceDiscoveryMessage(
            DiscoveryMessageType discoveryMessageType,
            string serverName,
            string ipAddress,
            List<EndpointInfo> endpoints) : this()
        {
            _discoveryMessageType = discoveryMessageType;
            _ipAdress = ipAddress;
            _serverName = serverName;
            // Stores the caller's list reference, so changes the caller makes to that list later
            // also appear in the message.
            _endpoints = endpoints;
            _timeStamp = DateTime.UtcNow;
        }
        /// <summary>
        /// Ensures that Endpoints is not null for objects built without arguments, for example by a
        /// JSON deserializer.
        /// </summary>
        public ServiceDiscoveryMessage() => _endpoints = new List<EndpointInfo>();

        public string IpAddress
        {
            get => _ipAdress;
            set => _ipAdress = value;
        }

        public string ServerName
        {
            get => _serverName;
            set => _serverName = value;
        }

        public List<EndpointInfo> Endpoints
        {
            get => _endpoints;
            set => _endpoints = value;
        }

        /// <summary>
        /// Serializes the type as its enum name, so readers of the message must use the same names.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DiscoveryMessageType MessageType
        {
            get => _discoveryMessageType;
            set => _discoveryMessageType = value;
        }

        public DateTime TimeStamp
        {
            get => _timeStamp;
            set => _timeStamp = value;
        }
    }
}
