using System.Linq;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Tools
{
    /// <summary>
    /// Writes DOSEVALUE elements into a DOSEVALUES container, one element per DICOM tag.
    /// </summary>
    public static class DoseValuesXmlExtensions
    {
        /// <summary>
        /// Replaces the value of the child of the same name and "tag" attribute, or adds the element
        /// when the container has none.
        /// </summary>
        public static void InsertOrUpdateValueByTag(this XContainer container, XElement element)
        {
            var tag = (string)element.Attribute("tag");
            var existing = container.Elements(element.Name).FirstOrDefault(it => (string)it.Attribute("tag") == tag);

            if (existing == null)
                container.Add(element);
            else
                existing.SetValue(element.Value);
        }
    }
}
