namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Interface defining a data object for describing a device state.
    /// </summary>
    public interface IDeviceState
    {
        /// <summary>
        /// Gets / Sets the state of a device. 
        /// </summary>
        DeviceState State { get; set; }

        /// <summary>
        /// Gets / Sets the verbose name of a device.
        /// </summary>
        string VerboseName { get; set; }

        /// <summary>
        /// Gets / Sets a custom sub state of a device.
        /// </summary>
        string CustomSubState { get; set; }
    }
}
