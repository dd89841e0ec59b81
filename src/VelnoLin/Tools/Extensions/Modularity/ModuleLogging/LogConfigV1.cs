/*
 * Root type for XML serialization of a log configuration with no XML namespace, holding a Repos
 * element whose children are Repo elements.
 */
using System.Xml.Serialization;

namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    [XmlRoot("LogConfigV1", Namespace = "", IsNullable = false)]
    public class LogConfigV1
    {
        private Repo[] repos;

        [XmlArray("Repos")]
        [XmlArrayItem("Repo", typeof(Repo))]
        public Repo[] Repos
        {
            get { return repos; }
            set { repos = value; }
        }
    }
}
