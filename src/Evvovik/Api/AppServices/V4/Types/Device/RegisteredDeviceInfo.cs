using System;

namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// A registered device as V4 clients see it; V4 added several bound machines, a location, user
    /// information and scan modes to the V3 shape.
    /// </summary>
    public class RegisteredDeviceInfo
    {
        public string Uid { get; set; }
        public string DisplayName { get; set; }
        public DeviceState CurrentDeviceState { get; set; }
        public string[] ExclusivelyBoundMachineNames { get; set; }
        public string[] AcceptedTakeTypes { get; set; }
        public Uri AcquisitionViewUrl { get; set; }
        public bool UseWholeSpaceForAcquisitionView { get; set; }
        public Uri SettingsViewUrl { get; set; }
        public Uri DeviceStatusUrl { get; set; }
        public Uri IconUri { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string Location { get; set; }
        public UserDefinedInformation[] UserDefinedInformations { get; set; }
        public ScanMode[] SupportedScanModes { get; set; }
    }
}
