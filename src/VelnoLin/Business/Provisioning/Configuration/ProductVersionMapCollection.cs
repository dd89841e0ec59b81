using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Collection of product versions
    /// </summary>
    public class ProductVersionMapCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Product Version Map element, with PackageId, VersionId, TenantId as a key
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new ProductVersionMapElement this[int index]
        {
            get
            {
                return base.BaseGet(index) as ProductVersionMapElement;
            }
            set
            {
                // An existing entry at the index is removed first so the new element takes its
                // place instead of shifting the others down.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Create a new element.
        /// </summary>
        /// <returns></returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProductVersionMapElement();
        }
        /// <summary>
        /// Gets the key for each element in collection.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // This cast throws if another element type is passed; CreateNewElement only ever
            // creates this type.
            ProductVersionMapElement newElement = (ProductVersionMapElement)element;
            // The key is a plain concatenation with no separator, so different triples can
            // collide, e.g. package "1", version "23" and package "12", version "3" with the same
            // tenant give the same key.
            return newElement.PackageId + newElement.VersionId + newElement.TenantId;
        }
    }
}
