using System.Xml.Serialization;

namespace Evvovik.Api.AppServices.CommonTypes
{
    /// <summary>
    /// The serialized root name differs from the class name, so renaming the class does not change
    /// the XML, but changing this attribute does.
    /// </summary>
    [XmlRoot("DeviceRegistrationDtoInternal")]
    public class NetworkDeviceImage
    {
        /// <summary>
        /// The unique identifier of a SIDEXIS-registered sensor device (e.g. DeviceManufacturer_DeviceModel)
        /// </summary>
        public string Uid { get; set; } = null!;

        /// <summary>
        /// The image of the device. Must have the same size as the preview view of the device.
        /// </summary>
        [XmlElement("DeviceImage")]
        public byte[] Image { get; set; } = null!;
    }
}
