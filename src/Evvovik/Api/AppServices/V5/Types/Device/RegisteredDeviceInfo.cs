using Evvovik.Api.AppServices.V5.Types.Media;
using System;

namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public class RegisteredDeviceInfo
    {
        public string Uid { get; set; }
        public string DisplayName { get; set; }

        public DeviceState CurrentDeviceState { get; set; }
        public string[] ExclusivelyBoundMachineNames { get; set; }
        /// <summary>
        /// Take types are plain strings here, not the ClassicTakeType enum used at registration.
        /// </summary>
        public string[] AcceptedTakeTypes { get; set; }

        /// <summary>
        /// Registration sends URLs as strings; here they are Uri, so a string that is not a valid
        /// URI cannot be carried over.
        /// </summary>
        public Uri AcquisitionViewUrl { get; set; }
        public bool UseWholeSpaceForAcquisitionView { get; set; } = false;
        public Uri SettingsViewUrl { get; set; }
        public Uri DeviceStatusUrl { get; set; }
        public Uri IconUri { get; set; }

        public DateTime LastUpdateTime { get; set; }
        public string Location { get; set; }

        public UserDefinedInformation[] UserDefinedInformation { get; set; }

        /// <summary>
        /// Supported scan modes for the device. 
        /// If not set or empty the assumption is made that the default scan mode is supported!!
        /// </summary>
        public ScanMode[] SupportedScanModes { get; set; }

        public bool ShowInSettings { get; set; } = true;
    }
}
