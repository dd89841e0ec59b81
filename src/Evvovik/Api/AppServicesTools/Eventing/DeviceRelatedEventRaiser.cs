using System;
using System.Collections.Generic;
using Evvovik.Api.AppServices.CommonTypes;

namespace Evvovik.Api.AppServicesTools.Eventing
{
    /// <summary>
    /// Raises the <see cref="DeviceRelatedEvents"/>; an event without subscribers is not raised.
    /// </summary>
    public static class DeviceRelatedEventRaiser
    {
        public static void TriggerV3DeviceListChangedEvent()
        {
            DeviceRelatedEvents.OnV3DeviceListChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void TriggerV4DeviceListChangedEvent()
        {
            DeviceRelatedEvents.OnV4DeviceListChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void TriggerRequestAvailableNetworkDevicesEvent()
        {
            DeviceRelatedEvents.OnRequestAvailableNetworkDevices?.Invoke(null, EventArgs.Empty);
        }

        public static void TriggerNetworkDeviceListChangedEvent(KeyValuePair<int, IEnumerable<NetworkDeviceSettings>> devicesOfApiVersion)
        {
            DeviceRelatedEvents.OnNetworkDeviceSettingsChanged?.Invoke(null, devicesOfApiVersion);
        }
    }
}
