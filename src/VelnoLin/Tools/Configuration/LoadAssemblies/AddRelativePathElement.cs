using System.Configuration;

namespace VelnoLin.Tools.Configuration.LoadAssemblies
{
    /// <summary>
    /// Class for the AddRelativePath element.
    /// </summary>
    public class AddRelativePathElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the Value property of this element.<br />
        /// The value of the path.
        /// </summary>
        [ConfigurationProperty("value", IsRequired = true)]
        public string Value
        {
            // The property is required, so a missing value attribute fails when the configuration
            // is loaded rather than returning null here.
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
}
