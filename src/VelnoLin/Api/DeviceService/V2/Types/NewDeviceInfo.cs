namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a new device.
    /// </summary>
    public class NewDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewDeviceInfo"/> class.
        /// </summary>
        public NewDeviceInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewDeviceInfo"/> class.
        /// </summary>
        /// <param name="deviceUid">The uid of the device.</param>
        /// <param name="deviceType">The type of the device.</param>
        public NewDeviceInfo(string deviceUid, string deviceType)
        {
            // Only the uid and type are supplied. There is no guid or deleted flag here, so
            // identity and deletion state are set wherever this input is used. Neither value is
            // checked for null or empty.
            DeviceUid = deviceUid;
            DeviceType = deviceType;
        }

        /// <summary>
        /// Gets or sets the uid of the device.
        /// </summary>
        public string DeviceUid { get; set; }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        public string DeviceType { get; set; }
    }
}
