/*
 * XML attribute mapping for one repository entry in a log.config file, read through XmlSerializer.
 */
using System.Xml.Serialization;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    public class Repo
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("fileName")]
        public string FileName { get; set; }

        [XmlAttribute("maxSizeRollBackups")]
        public int MaxSizeRollBackups { get; set; }

        /// <summary>
        /// Given in megabytes; it is multiplied by 1024 * 1024 when applied.
        /// </summary>
        [XmlAttribute("maximumFileSizeInMb")]
        public int MaximumFileSizeInMb { get; set; }

        [XmlAttribute("writeTrace")]
        public bool WriteTrace { get; set; }

        [XmlAttribute("minLevel")]
        public LogLevel MinLevel { get; set; }
    }
}
