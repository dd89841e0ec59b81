namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// Information about a new hardware component.
    /// </summary>
    public class NewHardwareComponentInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewHardwareComponentInfo"/> class.
        /// </summary>
        public NewHardwareComponentInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewHardwareComponentInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the hardware component.</param>
        /// <param name="serialNumber">The serial number of the hardware component.</param>
        /// <param name="componentType">The type of the hardware component.</param>
        public NewHardwareComponentInfo(string name, string serialNumber, string componentType)
        {
            // The input carries name, serial number and type, but no guid, deleted flag or set
            // membership. Any link to a hardware set is made elsewhere. All three strings are
            // stored as given, so null or empty values are accepted.
            Name = name;
            SerialNumber = serialNumber;
            ComponentType = componentType;
        }

        /// <summary>
        /// Gets or sets the name of the hardware component.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the hardware component.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of the hardware component.
        /// </summary>
        public string ComponentType { get; set; }
    }
}
