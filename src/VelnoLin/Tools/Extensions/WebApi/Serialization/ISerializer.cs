using System;
using System.IO;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization
{
    /// <summary>
    /// Writes and reads the values that the data services and their clients exchange over HTTP.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// The media type of the serialized content: the Accept and Content-Type of the data services.
        /// </summary>
        string ContentType { get; }

        /// <summary>
        /// Writes the value, as the given type, to the stream.
        /// </summary>
        void Serialize(Stream stream, object value, Type type);

        /// <summary>
        /// Reads a value of the given type from the (whole) stream.
        /// </summary>
        object Deserialize(Stream stream, Type type);
    }
}
