/*
 * Reads and writes a list of config file descriptor DTOs as one XML file. XmlSerializer works on
 * the ConfigFileDescriptorDtos wrapper type in both directions, so a file written by Save has the
 * shape Load expects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Serialization;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool
{
    public static class ManagedConfigFileDescriptorRepository
    {
        public static IEnumerable<ConfigFileDescriptorDto> LoadManagedConfigFileDescriptors(string configFilePathAndName)
        {
            using (var stream = File.OpenRead(configFilePathAndName))
            {
                var xmlSerializer = new XmlSerializer(typeof(ConfigFileDescriptorDtos));
                // ToArray copies the entries into a fresh array, so the caller gets no live view
                // of the deserialized wrapper.
                return ((ConfigFileDescriptorDtos)xmlSerializer.Deserialize(stream)).ConfigFiles.ToArray();
            }
        }

        public static void SaveManagedConfigFileDescriptors(IEnumerable<ConfigFileDescriptorDto> descriptors, string configFilePathAndName)
        {
            var xmlSerializer = new XmlSerializer(typeof(ConfigFileDescriptorDtos));
            // Opening the writer on a file name creates the file or overwrites its existing
            // contents.
            using (var textWriter = new XmlTextWriter(configFilePathAndName, Encoding.UTF8))
            {
                textWriter.Formatting = Formatting.Indented;
                textWriter.Indentation = 4;
                // The input sequence is enumerated once here, and the wrapper is built around that
                // array.
                xmlSerializer.Serialize(textWriter, new ConfigFileDescriptorDtos { ConfigFiles = descriptors.ToArray() });
            }
        }
    }
}
