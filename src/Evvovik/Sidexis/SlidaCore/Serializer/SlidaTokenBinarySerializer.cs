/*
 * Converts Slida tokens to and from byte arrays through a file protocol wrapper and unwrapper.
 * Both are built once in the constructor with the same encoding and reused for every call.
 * Serialize goes through the wrapper. Deserialize and GetTokenType go through the unwrapper, and
 * GetTokenType decodes the raw type bytes with that same encoding, so text and bytes agree.
 */
using System;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.Serializer;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.SerializationProtocols;

namespace Evvovik.Sidexis.SlidaCore.Serializer
{
    public class SlidaTokenBinarySerializer : ISlidaTokenSerializer<byte[]>
    {
        private readonly Encoding _encoding;
        private readonly SlidaBinarySerializationContext _binarySerializationContext;
        private readonly SlidaBinaryDeSerializationContext _binaryDeSerializationContext;

        public SlidaTokenBinarySerializer(Encoding encoding, bool sourceContainsNewLineTermination = true)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }
            _encoding = encoding;
            _binarySerializationContext = new SlidaBinarySerializationContext(new SlidaBinaryFileProtocolWrapper(encoding));
            // The newline-termination flag is passed to the unwrapper only; the wrapper gets just
            // the encoding, so the flag affects reading and not writing.
            _binaryDeSerializationContext = new SlidaBinaryDeSerializationContext(new SlidaBinaryFileProtocolUnWrapper(encoding, sourceContainsNewLineTermination));
        }

        public byte[] Serialize(ISlidaToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            return _binarySerializationContext.PropocolWrapper.Wrap(token);
        }

        public T Deserialize<T>(byte[] source) where T : ISlidaToken, new()
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return _binaryDeSerializationContext.ProptocolUnWrapper.UnWrap<T>(source);
        }

        public TokenType GetTokenType(byte[] content)
        {
            byte[] token = _binaryDeSerializationContext.ProptocolUnWrapper.GetTokenType(content);
            // The type bytes are decoded with the constructor's encoding, the same one the wrapper
            // and unwrapper were given.
            return new TokenType(_encoding.GetString(token));
        }
    }
}
