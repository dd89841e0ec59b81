using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Represents a serializable stream that might be persisted/stored using external metadata.
    /// </summary>
    [System.Serializable]
    public class SerializableStream : IXmlSerializable, ISerializableStreamInternal, IDisposable
    {
        /// <summary>
        /// Key the value is stored under; null until a location is set or read from XML.
        /// </summary>
        private string _location;
        /// <summary>
        /// Null means not yet loaded; the conversion to Stream loads it on first use.
        /// </summary>
        private Stream _value;

        /// <summary>
        /// Creates a new instance of the <see cref="SerializableStream"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor is implicitly called by the external metadata loader.
        /// Do not use the constructor explicitly.
        /// </remarks>
        public SerializableStream()
        {
            // NOTE: Do not remove. External metadata loader need this constructor.
            _value = null;
        }

        /// <summary>
        /// Wrapping a new stream marks it modified so it is written out even though it has no
        /// location yet.
        /// </summary>
        private SerializableStream(Stream stream)
        {
            IsModified = true;
            _value = stream;
        }

        /// <summary>
        /// Gets wether the target value has been modified or not.
        /// </summary>
        public bool IsModified { get; private set; }
        /// <summary>
        /// Gets the location of the value.
        /// </summary>
        public string Location => _location;
        /// <summary>
        /// Must be assigned before any load; DoLoad and DoLoadAsync use it without a null check.
        /// </summary>
        IChunkService ISerializableStreamInternal.ChunkService { get; set; }

        /// <summary>
        /// Performs an implicit conversion from <see cref="SerializableStream"/> to <see cref="Stream"/>.
        /// </summary>
        /// <param name="serializableStream">The <see cref="SerializableStream"/> to convert.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator Stream(SerializableStream serializableStream)
        {
            // Lazy load on first access; later conversions return the same stream instance, whose
            // position is not reset.
            if (serializableStream._value == null)
            {
                serializableStream.DoLoad();
            }

            return serializableStream._value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Stream"/> to <see cref="SerializableStream"/>.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to convert.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator SerializableStream(Stream stream)
        {
            // A null stream is rejected rather than producing an empty wrapper.
            Assertion.NotNull(stream, () => stream);

            return new SerializableStream(stream);
        }

        /// <summary>
        /// Disposes the inner stream.
        /// </summary>
        public void Dispose()
        {
            // Safe when never loaded; only the inner stream is disposed.
            _value?.Dispose();
        }

        /// <summary>
        /// Sets the location of this <see cref="SerializableStream"/>.
        /// </summary>
        /// <param name="location">The location.</param>
        public void SetLocation(string location)
        {
            // Moving to a different location first loads the content from the old one, so the data
            // can be written again under the new key. The first assignment, or setting the same
            // value again, loads nothing.
            if (!string.IsNullOrEmpty(_location) && _location != location)
            {
                if (_value == null)
                {
                    DoLoad();
                }
                IsModified = true;
            }

            // Assigned last, so the load above still reads from the previous location.
            _location = location;
        }


        /// <summary>
        /// Sets the location of this <see cref="SerializableStream"/>.
        /// </summary>
        /// <param name="location">The location.</param>
        public async Task SetLocationAsync(string location)
        {
            if (!string.IsNullOrEmpty(_location) && _location != location)
            {
                // Same order as SetLocation: the old content is loaded before the location
                // changes.
                if (_value == null)
                {
                    await DoLoadAsync().ConfigureAwait(false);
                }
                IsModified = true;
            }

            _location = location;
        }

        /// <summary>
        /// Gets as string representing this instance.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            return Location;
        }

        /// <inheritdoc />
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <inheritdoc />
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.ReadStartElement();
            // Runs SetLocation rather than assigning the field, so reading into an instance that
            // already has a different location loads its old content first.
            SetLocation(reader.ReadString());
            reader.ReadEndElement();
        }

        /// <inheritdoc />
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only the location is written; the stream content is stored separately through the
            // chunk service.
            writer.WriteString(Location);
        }

        private void DoLoad()
        {
            // Content is copied into a MemoryStream, so the returned stream is seekable and
            // independent of the chunk source.
            _value = ((ISerializableStreamInternal) this).ChunkService.Load(Location).ToMemoryStream();
        }

        private async Task DoLoadAsync()
        {
            var result = ((ISerializableStreamInternal) this).ChunkService.LoadAsync(Location, CancellationToken.None).ConfigureAwait(false);
            _value = (await (await result).ToMemoryStreamAsync().ConfigureAwait(false));
        }
    }
}
