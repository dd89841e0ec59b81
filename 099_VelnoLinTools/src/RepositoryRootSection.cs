using System.Configuration;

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
    }
}
