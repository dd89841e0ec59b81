/*
 * Maps a device registration XML root to its Uid; FileName records the source file.
 */
using System.Xml.Serialization;

namespace Evvovik.Api.AppServices.Common.Internal
{
    [XmlRoot("DeviceRegistrationDtoInternal")]
    public class MinimalDeviceInfo
    {
        public string Uid { get; set; }
        public string FileName { get; set; }
    }
}
