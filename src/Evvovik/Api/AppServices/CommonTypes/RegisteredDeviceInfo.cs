using System;

namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// Holds information about registered devices
    /// </summary>
    public class RegisteredDeviceInfo
    {
        /// <summary>
        /// The unique identifier of a SIDEXIS-registered sensor device (e.g. DeviceManufacturer_DeviceModel)
        /// </summary>
        public string Uid { get; set; }

        /// <summary>
        /// Describes a human readable displayed name for that device
        /// E.g. combination of vendor name [IconUri.path... or an own field] and device name [DisplayName]
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Holds the current device state.
        /// </summary>
        public DeviceState CurrentDeviceState { get; set; }

        /// <summary>
        /// Specifies the host names of machines that are exclusively allowed to use that device.
        /// If empty, all machines can use that device.
        /// </summary>
        public string[] ExclusivelyBoundMachineNames { get; set; }

        /// <summary>
        /// The accepted Take Type Uids to specify exactly which take types this machine will accept and display.
        /// </summary>
        public string[] AcceptedTakeTypes { get; set; }

        /// <summary>
        /// The acquisition view of a device
        /// </summary>
        public string AcquisitionViewUrl { get; set; }

        /// <summary>
        /// In some cases the application wants to display the acquisition view in full size.
        /// Otherwise TWAIN for example will not be able to work properly (HID window has a minimal height.
        /// This may break UI)
        /// </summary>
        public bool UseWholeSpaceForAcquisitionView { get; set; }

        /// <summary>
        /// The settings view of a device (left empty, if no device settings).
        /// </summary>
        public string SettingsViewUrl { get; set; }

        /// <summary>
        /// The URL to query the remote device status.
        /// </summary>
        public string DeviceStatusUrl { get; set; }

        /// <summary>
        /// An URL to the vendor icon.
        /// </summary>
        public string IconUri { get; set; }

        /// <summary>
        /// The timestamp of the last update.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// An arbitrary written string to specify the location of the device.
        /// (Please keep string short!)
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// An enumerable collection of additional information to show in the device manager
        /// </summary>
        public UserDefinedInformation[] UserDefinedInformation { get; set; }

        /// <summary>
        /// An enumerable collection of supported ScanModes by the device
        /// </summary>
        public ScanMode[] SupportedScanModes { get; set; }

        /// <summary>
        /// The version of the IDeviceRegistrator API
        /// </summary>
        public int ApiVersion { get; set; }
    }
}
