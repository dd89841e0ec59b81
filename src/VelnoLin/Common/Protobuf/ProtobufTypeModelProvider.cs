/*
 * Wraps one protobuf-net TypeModel given at construction and returns that same instance from every
 * GetDefault call.
 */
using System;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf;
using ProtoBuf.Meta;

namespace VelnoLin.Common.Protobuf
{
    public class ProtobufTypeModelProvider : IProtobufTypeModelProvider
    {
        private readonly TypeModel _typeModel;

        public ProtobufTypeModelProvider(TypeModel typeModel)
        {
            // Null is rejected up front, so GetDefault never returns null.
            _typeModel = typeModel ?? throw new ArgumentNullException(nameof(typeModel));
        }


        public TypeModel GetDefault()
        {
            return _typeModel;
        }
    }
}
