using ProtoBuf.Meta;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf
{
    /// <summary>
    /// Hands out the protobuf type model with which the data services' types are serialized.
    /// </summary>
    public interface IProtobufTypeModelProvider
    {
        /// <summary>
        /// The type model to serialize with.
        /// </summary>
        TypeModel GetDefault();
    }
}
