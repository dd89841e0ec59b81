using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Assert = VelnoLin.Infrastructure.Core.Assertions.Assertion;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Stateless helper; every call builds its own writer or reader and serializer, so one instance
    /// can be shared.
    /// </summary>
    internal class XmlStringSerializer
    {
        /// <summary>Serializes the value to an XML string.</summary>
        /// <param name="value">The value to serialize.</param>
        /// <returns>An XML string that represents the serialized value.</returns>
        public string Serialize(object value)
        {
            var resultStringBuilder = new StringBuilder();

            XmlWriter xmlWriter = null;
            try
            {
                // The declaration is omitted so the result can be embedded in other XML. Character
                // checking is off, so characters invalid in XML are written as they are rather
                // than throwing.
                xmlWriter = XmlWriter.Create(
                    resultStringBuilder,
                    new XmlWriterSettings { OmitXmlDeclaration = true, CheckCharacters = false });

                // The runtime type is used, not the declared one, so derived values serialize with
                // all their members. A null value throws here.
                var xmlSerializer    = new XmlSerializer(value.GetType());
                var xmlSerializerNs  = new XmlSerializerNamespaces();

                // An empty prefix mapped to an empty namespace stops the default xsi and xsd
                // declarations from being written on the root element.
                xmlSerializerNs.Add(string.Empty, string.Empty);

                xmlSerializer.Serialize(xmlWriter, value, xmlSerializerNs);
            }
            finally
            {
                // The writer must be disposed before the builder is read; otherwise buffered
                // output may be missing from the string.
                xmlWriter?.Dispose();
            }

            return resultStringBuilder.ToString();
        }


        /// <summary>
        /// Deserializes an object.
        /// </summary>
        /// <typeparam name="T">The type of object to deserialize.</typeparam>
        /// <param name="serialized">The XML string that represents the object to deserialize.</param>
        /// <returns>The object that was contained in the serialized XML string.</returns>
        public T Deserialize<T>(string serialized)
        {
            return (T) Deserialize(serialized, typeof(T));
        }


        /// <summary>Deserializes an object.</summary>
        /// <param name="serialized">The XML string that represents the object to deserialize.</param>
        /// <param name="type">The type of object to deserialize.</param>
        /// <returns>The object that was contained in the serialized XML string.</returns>
        public object Deserialize(string serialized, Type type)
        {
            object result = null;

            XmlReader xmlReader = null;
            try
            {
                var stringReader    = new StringReader(serialized);
                // Matches the writer settings so strings produced by Serialize read back without
                // character errors.
                var xmlReaderSettings = new XmlReaderSettings {CheckCharacters = false};
                xmlReader           = XmlReader.Create(stringReader, xmlReaderSettings);
                var xmlSerializer   = new XmlSerializer(type);
                
                // Malformed XML or a root element that does not match the type throws
                // InvalidOperationException.
                result              = xmlSerializer.Deserialize(xmlReader);
            }
            finally
            {
                xmlReader?.Dispose();
            }

            return result;
        }
    }
}
