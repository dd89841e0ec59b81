using Evvovik.Api.AppServices.V3.Types.Media;

namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// What a device posts to register itself; V3 binds a device to one machine name at most.
    /// </summary>
    public class DeviceRegistrationInfo
    {
        public string Uid { get; set; }
        public string DisplayName { get; set; }
        public byte[] DeviceImage { get; set; }
        public DeviceState CurrentDeviceState { get; set; }
        public string ExclusivelyBoundMachineName { get; set; }
        public ClassicTakeType[] AcceptedTakeTypes { get; set; }
        public string AcquisitionViewUrl { get; set; }
        public bool UseWholeSpaceForAcquisitionView { get; set; }
        public string SettingsViewUrl { get; set; }
        public string DeviceStatusUrl { get; set; }
    }
}
