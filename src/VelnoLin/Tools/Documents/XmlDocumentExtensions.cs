using System.IO;
using System.Xml;

namespace VelnoLin.Tools.Documents
{
    public static class XmlDocumentExtensions
    {
        /// <summary>
        ///  Parse a stream into an <see cref="XmlDocument"/>
        /// </summary>
        public static XmlDocument LoadXmlDocument(this Stream stream)
        {
            // The stream is disposed once loading finishes, so callers must not use it afterwards.
            using (stream)
            {
                var xmlDocStream = new XmlDocument();
                xmlDocStream.Load(stream);
                return xmlDocStream;
            }
        }

        /// <summary>
        /// Returns the inner value of a node reference by the <see cref="xpath"/>.
        /// </summary>
        public static string ReadXmlValue(this XmlDocument doc, string xpath)
        {
            var node = doc.SelectSingleNode(xpath);
            // Attributes return Value; elements return InnerText, the concatenated text of all
            // descendants.
            if (node is XmlAttribute)
                return node.Value;

            if (node != null)
                return node.InnerText;

            return null;
        }
        
        /// <summary>
        /// Sets the value of the XmlNode referenced by the <see cref="xpath"/>,
        /// creating the node when it does not exist yet.
        /// </summary>
        public static void WriteXmlValue(
            this XmlDocument doc,
            string xpath,
            string value)
        {
            // When the path matches nothing, the node is built from the path, so only paths that
            // CompleteSimpleXPath accepts can be written; any other shape leaves node null here.
            var node = doc.SelectSingleNode(xpath) ?? doc.CompleteSimpleXPath(xpath);
            if (node is XmlAttribute)
                node.Value = value;
            else
                node.InnerText = value;
        }

        /// <summary>
        /// <para>Allows creation of new XmlNodes from simple relative paths like</para>
        /// <para>parent/child/@att</para>
        /// <para>parent/child[@fred='George']/@att</para>
        /// <para>Existing nodes along the path are reused</para>
        /// </summary>
        public static XmlNode CompleteSimpleXPath(
            this XmlDocument doc,
            string xpath)
        {
            if (doc == null) throw new System.ArgumentException("doc");
            // A trailing slash would give an empty last step, so such paths are rejected up front.
            if (string.IsNullOrEmpty(xpath) || xpath.EndsWith("/")) throw new System.ArgumentException("Invalid xpath");

            // Double quotes become single quotes so that the predicate parsing below, which looks
            // for =' and a closing ', also handles "value" forms.
            xpath = xpath.Replace("\"", "'"); //XmlDocument doesn't like "
            var xpaths = xpath.Split(new[] { '/' });

            XmlNode prev = doc;

            for (var i = 0; i < xpaths.Length; i++)
            {
                var node = xpaths[i];
                // Each step is resolved against the previous node, so existing elements are reused
                // and only the missing tail is created, e.g. "a/b/@c" with "a" present adds just
                // "b" and "c".
                var nreg = prev.SelectSingleNode(node);

                if (nreg == null)
                {
                    if (node.StartsWith("@"))
                    {
                        var attribute = doc.CreateAttribute(node.Substring(1));
                        prev.Attributes.Append(attribute);
                        // An attribute ends the walk even if path steps remain after it, so
                        // "x/@y/z" stops at "@y".
                        return attribute;
                    }

                    if (!node.Contains("[")) //simple, just add to node
                    {
                        nreg = doc.CreateElement(node);
                        prev.AppendChild(nreg);
                    }
                    else
                    {
                        string elementName;
                        string predicate;
                        node.SplitOnce("[", out elementName, out predicate);

                        // Returning null here and below means a bracketed step other than
                        // [@name='value'] is not created.
                        if (string.IsNullOrEmpty(elementName) || string.IsNullOrEmpty(predicate) || !predicate.EndsWith("]"))
                            return null;

                        predicate = predicate.Substring(0, predicate.Length - 1); //remove last ]
                        if (!predicate.StartsWith("@"))
                            return null;

                        string att;
                        string attValue;
                        // Splits "@fred='George'" after dropping "@" into "fred" and "George'",
                        // the closing quote being stripped next.
                        predicate.Substring(1).SplitOnce("='", out att, out attValue);

                        if (string.IsNullOrEmpty(att) || string.IsNullOrEmpty(attValue) || !attValue.EndsWith("'"))
                            return null;

                        attValue = attValue.Substring(0, attValue.Length - 1); //remove last '
                        var attribute = doc.CreateAttribute(att);
                        attribute.Value = attValue;

                        // The predicate's attribute is added to the new element so the same path
                        // matches it on the next call.
                        nreg = doc.CreateNode(XmlNodeType.Element, elementName, string.Empty);
                        prev.AppendChild(nreg);
                        nreg.Attributes.Append(attribute);
                    }
                }

                prev = nreg;
            }
            return prev;
        }

        /// <summary>
        /// Extension method on built-in string class to split a string on first
        /// occurance of a passed string separator. Split is done in two
        /// parts only. If the separator is not found in the string then
        /// part1 has the original string passed and part2 is set to null
        /// </summary>
        public static void SplitOnce(
            this string value,
            string separator,
            out string part1,
            out string part2)
        {
            // A null input yields an empty first part rather than null, so callers can test part1
            // without a null check.
            if (value == null)
            {
                part1 = "";
                part2 = null;
                return;
            }

            var at = value.IndexOf(separator);

            if (at >= 0)
            {
                part1 = value.Substring(0, at);
                part2 = value.Substring(at + separator.Length);
            }
            else
            {
                part1 = value;
                part2 = null;
            }
        }
    }
}
