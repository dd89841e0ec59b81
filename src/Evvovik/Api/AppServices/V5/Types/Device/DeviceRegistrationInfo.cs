using Evvovik.Api.AppServices.V5.Types.Media;

namespace Evvovik.Api.AppServices.V5.Types.Device
{
    public class DeviceRegistrationInfo
    {
	public string Uid { get; set; }
        public string DisplayName { get; set; }
        public byte[] DeviceImage { get; set; }
        public DeviceState CurrentDeviceState { get; set; }
        
        /// <summary>
        /// Machine names the device is bound to; the meaning of null or empty is left to the
        /// consumer.
        /// </summary>
        public string[] ExclusivelyBoundMachineNames { get; set; }
        /// <summary>
        /// Serialized through the EnumMember codes of ClassicTakeType, e.g. XrayExtraoralPanorama
        /// as "XP".
        /// </summary>
        public ClassicTakeType[] AcceptedTakeTypes { get; set; }

        public string AcquisitionViewUrl { get; set; }
        public bool UseWholeSpaceForAcquisitionView { get; set; } = false;
        public string SettingsViewUrl { get; set; }
        public string DeviceStatusUrl { get; set; }
        public string Location { get; set; }

        public UserDefinedInformation[] UserDefinedInformation { get; set; }

        /// <summary>
        /// Supported scan modes for the device. 
        /// If not set or empty the assumption is made that the default scan mode is supported!!
        /// </summary>
        public ScanMode[] SupportedScanModes { get; set; }

        /// <summary>
        /// Nullable here, while RegisteredDeviceInfo uses a plain bool; both default to true.
        /// </summary>
        public bool? ShowInSettings { get; set; } = true;
    }
}
