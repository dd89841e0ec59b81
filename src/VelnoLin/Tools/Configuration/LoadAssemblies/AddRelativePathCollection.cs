using System.Configuration;

namespace VelnoLin.Tools.Configuration.LoadAssemblies
{
    /// <summary>
    /// A strongly typed collection of AddRelativePathElements
    /// </summary>
    public class AddRelativePathCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Declares the collection method
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            // BasicMap lets entries be written directly as AddRelativePath elements, with no add,
            // remove or clear verbs.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Creates a new instance of an AddRelativePathElement element
        /// </summary>
        protected override string ElementName
        {
            get { return "AddRelativePath"; }
        }

        /// <summary>
        /// Instantiates a new instance of the AddRelativePathElement
        /// </summary>
        /// <returns>AddRelativePathElement</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new AddRelativePathElement();
        }

        /// <summary>
        /// Gets the key name of the element
        /// </summary>
        /// <param name="element">A reference to the element being targeted for the key</param>
        /// <returns>string</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keying by Value means two entries with the same path count as one, so each relative
            // path can appear only once.
            return ((AddRelativePathElement)element).Value;
        }
    }
}
