namespace VelnoLin.Business.Model.ExternalMetaData.DataStorage
{
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Exceptions;
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Serializes and deserializes external metadata elements.
    /// </summary>
    internal abstract class ElementSerializer
    {
        /// <summary>
        /// Shared by every read; built once in the static constructor and only read afterwards, so
        /// concurrent deserializations can use it.
        /// </summary>
        private static readonly XmlReaderSettings _readerSettings;

        /// <summary>
        /// Serializes the given value.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <param name="typeKey">The type key.</param>
        /// <exception cref="FenterixInvalidDataException">The given data cannot be serialized.</exception>
        internal static void Serialize(Stream stream, object value, Type type, string typeKey)
        {
            XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from emitting
            // the default xsi and xsd declarations on the payload root.
            xmlSerializerNamespaces.Add(string.Empty, string.Empty);

            using XmlWriter writer = XmlWriter.Create(stream);

            // The layout Collection > MetaData name="typeKey" > payload is what Deserialize checks
            // for, so changing either element name breaks reading of stored data.
            writer.WriteStartElement("Collection");
            writer.WriteStartElement("MetaData");
            writer.WriteAttributeString("name", typeKey);
            try
            {
                new XmlSerializer(type).Serialize(writer, value, xmlSerializerNamespaces);
            }
            catch (Exception ex)
            {
                // Only the payload step is wrapped; writer failures on the envelope elements
                // propagate unwrapped.
                throw new FenterixInvalidDataException("The given data cannot be serialized", ex);
            }

            // Closes MetaData and then Collection; skipped when serialization throws, leaving the
            // stream with an unterminated document.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the given data as an object of the given type.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="type">The type of the deserialized object.</param>
        /// <returns>
        /// The deserialized data.
        /// </returns>
        /// <exception cref="System.Exception">The XML could not be read.</exception>
        internal static object Deserialize(Stream stream, ILogger logger, Type type)
        {
            using XmlReader reader = XmlReader.Create(stream, _readerSettings);
            try
            {
                // Skips the declaration, whitespace and comments so the first real element is
                // tested; a non-XML stream throws here and is logged as an error.
                reader.MoveToContent();
                if (reader.Name != "Collection")
                {
                    logger.Warn("Malformed external metadata. Collection tag not at the start");
                    return null;
                }

                // Consumes the Collection start tag so the reader moves to its first child, which
                // must be MetaData.
                reader.ReadStartElement("Collection");
                if (reader.Name != "MetaData")
                {
                    logger.Warn("Malformed external metadata. MetaData tag not found");
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Invalid XML file.", ex);
                throw;
            }

            try
            {
                // Reads the payload under MetaData as text, because the name attribute is not part
                // of the serialized object. An empty MetaData gives an empty string, which fails
                // below and returns null.
                string xml = reader.ReadInnerXml();
                using StringReader xmlResult = new StringReader(xml);
                return new XmlSerializer(type).Deserialize(xmlResult);
            }
            catch (Exception ex)
            {
                // A payload that cannot be deserialized is only a warning with null, unlike
                // unreadable XML, which is rethrown.
                logger.Warn("External metadata not deserializable.", ex);
                return null;
            }
        }

        /// <summary>
        /// Initializes the <see cref="ElementSerializer"/> class.
        /// </summary>
        static ElementSerializer()
        {
            // CloseInput means disposing the reader also closes the caller's stream.
            _readerSettings = new XmlReaderSettings
            {
                IgnoreComments = true,
                CloseInput = true,
                IgnoreWhitespace = true
            };
        }
    }
}
