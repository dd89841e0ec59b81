using System;

namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// A registered device as V3 clients see it; take types are the stored two-letter codes.
    /// </summary>
    public class RegisteredDeviceInfo
    {
        public string Uid { get; set; }
        public string DisplayName { get; set; }
        public DeviceState CurrentDeviceState { get; set; }
        public string ExclusivelyBoundMachineName { get; set; }
        public string[] AcceptedTakeTypes { get; set; }
        public Uri AcquisitionViewUrl { get; set; }
        public bool UseWholeSpaceForAcquisitionView { get; set; }
        public Uri SettingsViewUrl { get; set; }
        public Uri DeviceStatusUrl { get; set; }
        public Uri IconUri { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
