/*
 * Carries one config file entry read from XML, as unsubstituted strings plus a create flag.
 */
using System.Xml.Serialization;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Serialization
{
    public class ConfigFileDescriptorDto
    {
        [XmlElement("ConfigFileRoot")] public string ConfigFileRoot { get; set; }

        [XmlElement("ConfigFilePath")] public string ConfigFilePath { get; set; }

        [XmlElement("ConfigFileName")] public string ConfigFileName { get; set; }

        /// <summary>
        /// Parsed later with new Version, so it must read like 2.1 or the conversion throws.
        /// </summary>
        [XmlElement("SinceVersion")] public string SinceVersion { get; set; }

        [XmlElement("CreateIfMissing")] public bool CreateIfMissing { get; set; }
    }
}
