using System;
using System.Configuration;
using System.IO;

namespace VelnoLin.Tools
{
    /// <summary>
    /// The RepositoryRoot element of the media share configuration: the UNC paths of the media
    /// share (uncPath) and of the secure media share (secUncPath).
    /// </summary>
    public class RepositoryRootSection : ConfigurationSection
    {
        [ConfigurationProperty("uncPath")]
        public string UncPath => (string)this["uncPath"];

        [ConfigurationProperty("secUncPath")]
        public string SecUncPath => (string)this["secUncPath"];

        /// <summary>
        /// The name of the file beside the program that holds the RepositoryRoot element.
        /// </summary>
        public const string ConfigurationFileName = "MediaShare.config";

        /// <summary>
        /// Reads the RepositoryRoot section of MediaShare.config in the program's folder.
        /// </summary>
        internal static RepositoryRootSection Read()
        {
            var fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationFileName)
            };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            return (RepositoryRootSection)configuration.GetSection("RepositoryRoot")
                ?? throw new ConfigurationErrorsException($"No RepositoryRoot section in {fileMap.ExeConfigFilename}.");
        }
    }
}
