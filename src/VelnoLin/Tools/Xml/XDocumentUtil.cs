using System.Xml;
using System.Xml.Linq;

namespace VelnoLin.Tools.Xml
{
    /// <summary>
    /// Safe parsing of the XML that XG and the devices store in text tags and attributes.
    /// </summary>
    public static class XDocumentUtil
    {
        /// <summary>
        /// The attribute of that name, or an empty one when the element has none, so that its value can always be read.
        /// </summary>
        public static XAttribute SaveAttribute(this XElement element, XName name)
        {
            return element.Attribute(name) ?? new XAttribute(name, string.Empty);
        }

        /// <summary>
        /// Parses the <paramref name="xml"/>; null, empty or malformed text gives an empty document,
        /// so the caller's element queries find nothing instead of throwing.
        /// </summary>
        public static XDocument SaveParse(this string xml)
        {
            return TryParse(xml) ?? new XDocument();
        }

        /// <summary>
        /// Parses the <paramref name="xml"/>; null, empty or malformed text gives null.
        /// </summary>
        public static XDocument TryParse(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;

            try
            {
                return XDocument.Parse(xml);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The first child element of that name, or a new empty element of that name (not added to
        /// the <paramref name="container"/>) when there is none.
        /// </summary>
        public static XElement SaveElement(this XContainer container, string name)
        {
            return container?.Element(name) ?? new XElement(name);
        }

        /// <summary>
        /// Restores the line breaks that XG stores as the tokens "||r|n||" (CR LF) and "||n||" (LF).
        /// </summary>
        public static string DecodeXgLineBreaks(this string text)
        {
            return text?.Replace("||r|n||", "\r\n").Replace("||n||", "\n");
        }
    }
}
