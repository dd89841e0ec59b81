/*
 * Loads the discovery settings for the server from the application's configuration file as one
 * shared, lazily loaded section. GetInstance fetches the "evvovikServerSettings" section once
 * under double-checked locking and then hands back the cached object. Each property reads or
 * writes one attribute and falls back to its declared default. The multicast interface address is
 * the one exception: when it is empty, the getter resolves it from the local host's DNS entries.
 */
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace VelnoLin.Tools.ServiceDiscovery
{
    /// <summary>
    /// Configuration section bound to the "evvovikServerSettings" element; only GetInstance creates
    /// it, through ConfigurationManager, since the constructor is private.
    /// </summary>
    public class EvvovikServerConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Guards the first load, so that only one thread assigns the cached section.
        /// </summary>
        private static readonly object _lock = new object();
        private static EvvovikServerConfiguration _evvovikServerConfiguration;

        private EvvovikServerConfiguration() { }

        public static EvvovikServerConfiguration GetInstance()
        {
            // This outer check skips locking once the section is cached. The inner check repeats
            // it because another thread may have loaded the section while this one waited. If the
            // section is not present in the configuration, GetSection returns null, so the field
            // stays null and every later call tries again.
            if (_evvovikServerConfiguration is null)
            {
                lock (_lock)
                {
                    if (_evvovikServerConfiguration is null)
                    {
                        _evvovikServerConfiguration = (EvvovikServerConfiguration)ConfigurationManager.GetSection("evvovikServerSettings");
                    }
                    return _evvovikServerConfiguration;
                }
            }
            return _evvovikServerConfiguration;
        }

        [ConfigurationProperty("EvvovikServerMulticastAddress", DefaultValue = "239.0.0.222", IsRequired = false)]
        public string MulticastAddress
        {
            get => (string)this["EvvovikServerMulticastAddress"];
            set => this["EvvovikServerMulticastAddress"] = value;
        }

        /// <summary>
        /// The default is written as the string "2222". The configuration system converts it to int
        /// when it builds the property.
        /// </summary>
        [ConfigurationProperty("EvvovikServerMulticastPort", DefaultValue = "2222", IsRequired = false)]
        public int MulticastPort
        {
            get => (int)this["EvvovikServerMulticastPort"];
            set => this["EvvovikServerMulticastPort"] = value;
        }

        [ConfigurationProperty("EvvovikServerMulticastInterfaceIpAddress", DefaultValue = "", IsRequired = false)]
        public string MulticastInterfaceIpAddress
        {
            get
            {
                // A missing attribute yields the default "", so it falls through to the DNS
                // lookup. The lookup runs on every read and its result is never stored. First()
                // throws if the host resolves to no addresses, and it may return an IPv6 or
                // loopback address, depending on resolution order.
                if (!string.IsNullOrEmpty((string)this["EvvovikServerMulticastInterfaceIpAddress"]))
                {
                    return (string)this["EvvovikServerMulticastInterfaceIpAddress"];
                }
                else
                {
                    return Dns.GetHostAddresses(Dns.GetHostName()).First().ToString();
                }
            }
            set => this["EvvovikServerMulticastInterfaceIpAddress"] = value;
        }

        [ConfigurationProperty("EvvovikServerIpAddress", DefaultValue = "", IsRequired = false)]
        public string ServerIpAddress
        {
            get => (string)this["EvvovikServerIpAddress"];
            set => this["EvvovikServerIpAddress"] = value;
        }

        /// <summary>
        /// When the attribute is absent, this property returns 0.
        /// </summary>
        [ConfigurationProperty("EvvovikServerPort", DefaultValue = "0", IsRequired = false)]
        public int ServerPort
        {
            get => (int)this["EvvovikServerPort"];
            set => this["EvvovikServerPort"] = value;
        }
    }
}
