using System.Configuration;

namespace VelnoLin.Tools.Configuration.LoadAssemblies
{
    /// <summary>
    /// Class for the LoadFromContext element.
    /// </summary>
    public class LoadFromContext : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the AddRelativePathCollection.<br />
        /// This collection of elements contains all the added relative path names to load from in the provided load context.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public AddRelativePathCollection AddRelativePathCollection
        {
            // The empty name together with IsDefaultCollection lets the path entries sit directly
            // under this element, with no wrapping collection tag.
            get { return (AddRelativePathCollection)this[""]; }
        }
    }
}
