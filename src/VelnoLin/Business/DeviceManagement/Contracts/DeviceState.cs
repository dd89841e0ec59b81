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
        Disabled = 5,

        // The states that the device registrations and the network devices report.
        Ready = 6,
        NotReady = 7,
        AbsolutelyNotReady = 8,
        IDLE = 9,
        Available = 10,
        Connecting = 11,
        Connected = 12,
        Disconnected = 13,
        NotConnected = 14,
        NotRequired = 15,
        Scanning = 16,
        Active = 17,
        InternalError = 18
    }
}
