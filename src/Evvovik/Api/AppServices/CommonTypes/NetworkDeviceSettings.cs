/*
 * Read-only holder for a device's display name, settings address and icon address, set once by the
 * constructor.
 */
using System;

namespace Evvovik.Api.AppServices.CommonTypes
{
    public class NetworkDeviceSettings
    {
        /// <summary>
        /// Arguments are stored without checks, so null values are kept as passed.
        /// </summary>
        public NetworkDeviceSettings(string displayName, Uri settingsUri, Uri iconUri)
        {
            DisplayName = displayName;
            SettingsUri = settingsUri;
            IconUri = iconUri;
        }

        public string DisplayName { get; }
        public Uri SettingsUri { get; }
        public Uri IconUri { get; }
    }
}
