using System;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Enum containing the information
    /// if the device is available for an acquisition.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// Zero value, so an unassigned DeviceState field or default(DeviceState) reads as Ok.
        /// </summary>
        Ok = 0,
        Error = 1,
        Busy = 2,
        Rescue = 3,
        Unknown = 4,
        Disabled = 5
    }
}
