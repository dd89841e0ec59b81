using System;
using System.Collections.Generic;
using Evvovik.Api.AppServices.CommonTypes;

namespace Evvovik.Api.AppServicesTools.Eventing
{
    /// <summary>
    /// Process-wide notifications about network devices, between the app services (which register the
    /// devices) and the client modules (which list them). Public static fields like the modules'
    /// EventDispatcher: a subscriber stays attached until it removes itself. Raised by
    /// <see cref="DeviceRelatedEventRaiser"/>.
    /// </summary>
    public static class DeviceRelatedEvents
    {
        /// <summary>
        /// The stored list of V3 device registrations changed.
        /// </summary>
        public static EventHandler OnV3DeviceListChanged;

        /// <summary>
        /// The stored list of V4 device registrations changed.
        /// </summary>
        public static EventHandler OnV4DeviceListChanged;

        /// <summary>
        /// The device settings view asks each device manager to report its devices.
        /// </summary>
        public static EventHandler OnRequestAvailableNetworkDevices;

        /// <summary>
        /// A device manager reports its devices: the key is its API version, the value the devices.
        /// </summary>
        public static EventHandler<KeyValuePair<int, IEnumerable<NetworkDeviceSettings>>> OnNetworkDeviceSettingsChanged;
    }
}
