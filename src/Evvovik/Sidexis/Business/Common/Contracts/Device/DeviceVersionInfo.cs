namespace Evvovik.Sidexis.Business.Common.Contracts.Device
{
    /// <summary>
    /// The interface version through which a device model talks to its device.
    /// </summary>
    public enum DeviceVersion
    {
        V5
    }

    /// <summary>
    /// Tells which interface version a device model serves.
    /// </summary>
    public class DeviceVersionInfo
    {
        public DeviceVersion Version { get; set; }
    }
}
