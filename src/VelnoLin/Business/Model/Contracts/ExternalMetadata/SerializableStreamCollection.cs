using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Represents a serializable <see cref="IEnumerable{T}"/> of <see cref="SerializableStream"/>s.
    /// </summary>
    [System.Serializable]
    public class SerializableStreamCollection : IEnumerable<SerializableStream>, IXmlSerializable
    {
        /// <summary>
        /// Holds wrappers only; content still loads lazily per element.
        /// </summary>
        private readonly List<SerializableStream> _internalCollection;
        private readonly XmlSerializer _serializer;

        /// <summary>
        /// Creates a new instance of the <see cref="SerializableStreamCollection"/> class.
        /// </summary>
        public SerializableStreamCollection()
        {
            _internalCollection = new List<SerializableStream>();
            // One serializer is created per instance and reused for every element.
            _serializer = new XmlSerializer(typeof(SerializableStream));
        }

        /// <summary>
        /// Gets the total count of containing <see cref="SerializableStream"/>s.
        /// </summary>
        public int Count => _internalCollection.Count;
        /// <summary>
        /// Accesses the underlying <see cref="SerializableStream"/>s.
        /// </summary>
        /// <param name="index">The index of the <see cref="SerializableStream"/>.</param>
        /// <returns>The underlying <see cref="SerializableStream"/>.</returns>
        public SerializableStream this[int index] => _internalCollection[index];

        /// <summary>
        /// Clears the collection and adds new streams.
        /// </summary>
        /// <param name="newStreams">The new streams to add.</param>
        public void ModifyCollection(IList<Stream> newStreams)
        {
            // Clears before adding, so a null list leaves the collection empty and then throws.
            // Old wrappers are dropped without being disposed.
            _internalCollection.Clear();
            foreach (var stream in newStreams)
            {
                // Each stream goes through the implicit conversion, so every element is marked
                // modified and a null element throws.
                _internalCollection.Add(stream);
            }
        }

        /// <inheritdoc />
        public IEnumerator<SerializableStream> GetEnumerator()
        {
            return _internalCollection.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _internalCollection.GetEnumerator();
        }

        /// <inheritdoc />
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <inheritdoc />
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmptyElement)
            {
                return;
            }
            // Reads sibling elements while they are named "SerializableStream"; any other element
            // name ends the loop and is left for ReadEndElement.
            while (reader.Name == "SerializableStream")
            {
                // Each element is deserialized with its own ReadXml, which sets its location
                // without loading content.
                var deserializedSerializableStream = _serializer.Deserialize(reader);
                _internalCollection.Add((SerializableStream) deserializedSerializableStream);
            }

            reader.ReadEndElement();
        }

        /// <inheritdoc />
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (var stream in _internalCollection)
            {
                // Each element is written as a full SerializableStream element, matching the name
                // the reader loops on.
                _serializer.Serialize(writer, stream);
            }
        }
    }
}
