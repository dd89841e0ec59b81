/*
 * Wraps the ConfigFiles XML root; each repeated ConfigFile child element becomes one array entry.
 */
using System.Xml.Serialization;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Serialization
{
    [XmlType("ConfigFiles")]
    [XmlRoot("ConfigFiles")]
    public class ConfigFileDescriptorDtos
    {
        [XmlElement("ConfigFile")] public ConfigFileDescriptorDto[] ConfigFiles { get; set; }
    }
}
