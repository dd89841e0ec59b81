using System;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.Serialization;

namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// Describes the manifest of a package distributed to the client.
    /// </summary>
    public class ManifestInfo
    {
        /// <summary>
        /// The version number of the package.
        /// </summary>
        public int Version { get; set; }

        // The description of the product
        public string ProductDescription { get; set; }
    }

    /// <summary>
    /// Serializes and deserializes the manifest.
    /// </summary>
    public abstract class ManifestSerialization
    {
        /// <summary>
        /// deserializes into manifest for file probing and version compare
        /// </summary>
        /// <param name="manifest">serialized version of the manifest</param>
        /// <returns>ManifestInfo from a deserialized object</returns>
        public static ManifestInfo DeserializeManifest(byte[] manifest)
        {
            ManifestInfo retVal;
            XmlSerializer xmlS = new XmlSerializer(typeof(ManifestInfo));

            // Throws InvalidOperationException when the bytes are not a well-formed ManifestInfo
            // document, and the MemoryStream constructor throws on a null array; callers probing
            // files must handle both.
            using (MemoryStream memoryStream = new MemoryStream(manifest))
            {
                // Elements missing from the XML keep their defaults, so an absent Version reads
                // back as 0.
                retVal = (ManifestInfo)xmlS.Deserialize(memoryStream);
            }

            return retVal;
        }

        /// <summary>
        /// Serializes manifest to a byte array
        /// </summary>
        /// <param name="manifest">Manifest object to serialize</param>
        /// <returns>Manifest serialized</returns>
        public static byte[] SerializeManifest(ManifestInfo manifest)
        {
            byte[] retVal;

            // XmlSerializer writes only public read/write properties, so a member added to
            // ManifestInfo needs a public getter and setter to reach the XML.
            XmlSerializer xmlS = new XmlSerializer(typeof(ManifestInfo));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                xmlS.Serialize(memoryStream, manifest);
                // ToArray copies only the written bytes, not the stream's whole buffer, so the
                // result holds exactly the XML document.
                retVal = memoryStream.ToArray();
            }

            return retVal;
        }
    }

    /// <summary>
    /// Holds the file name and the content of a package.
    /// </summary>
    public class PackageContainer
    {
        public string FileName { get; set; }

        public byte[] PackageContent { get; set; }
    }

    /// <summary>
    /// This class is merely a placeholder for two instances:  One for the server and one for the client.
    /// </summary>
    internal class JoinedPackageContainer
    {
        /// <summary>
        /// Local PackageProbing Result
        /// </summary>
        public PackageProbingResult LocalPackage { get; set; }
        /// <summary>
        /// Server Package Info
        /// </summary>
        public PackageInfoInternal ServerPackage { get; set; }
    }

    /// <summary>
    /// DataContractSerializer carries only the members marked DataMember; a new property without
    /// the attribute is dropped on the wire.
    /// </summary>
    [DataContract]
    public class PackageInfoInternal
    {
        /// <summary>
        /// The parameterless constructor also lets code build an empty instance and fill the
        /// properties afterwards.
        /// </summary>
        public PackageInfoInternal()
        {

        }

        public PackageInfoInternal(string packageName, string productDescription, string packageFileLocation, int version)
        {
            PackageName = packageName;
            ProductDescription = productDescription;
            PackageFileLocation = packageFileLocation;
            Version = version;
        }

        [DataMember]
        public string PackageName { get; set; }

        [DataMember]
        public string ProductDescription { get; set; }

        [DataMember]
        public string PackageFileLocation { get; set; }

        [DataMember]
        public int Version { get; set; }
    }
}
