namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// The state of a device as it was last read.
    /// </summary>
    public class DeviceStateModel : IDeviceState
    {
        public DeviceState State { get; set; }

        public string VerboseName { get; set; }

        public string CustomSubState { get; set; }
    }
}
