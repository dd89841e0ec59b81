/*
 * Builds a token from a binary payload by reading its token type through
 * SlidaTokenBinarySerializer. It then picks the deserializer registered for that type in a fixed
 * map of eight token classes. An unregistered type yields an UnknownToken carrying the payload and
 * a message instead of an exception. The map's lambdas use the shared serializer field when
 * called, so the serializer must be created before the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Serializer;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenProducers
{
    public class SlidaBinaryTokenFactory : ISlidaTokenFactory<byte[]>
    {
        #region Member data

        private readonly SlidaTokenBinarySerializer _serializer;

        private readonly Dictionary<TokenType, Func<byte[], ISlidaToken>> _tokenTypeMap;

        #endregion

        #region Constructors

        public SlidaBinaryTokenFactory(Encoding encoding, bool containsNewLinebytes)
        {
            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            _serializer = new SlidaTokenBinarySerializer(encoding, containsNewLinebytes);

            // Each lambda captures this and reads _serializer only when invoked. Adding a token
            // class needs an entry here, or its payloads come back as UnknownToken.
            _tokenTypeMap = new Dictionary<TokenType, Func<byte[], ISlidaToken>>
                                {
                                    {AToken.ATokenType, x => _serializer.Deserialize<AToken>(x)},
                                    {IToken.ITokenType, x => _serializer.Deserialize<IToken>(x)},
                                    {MToken.MTokenType, x => _serializer.Deserialize<MToken>(x)},
                                    {NToken.NTokenType, x => _serializer.Deserialize<NToken>(x)},
                                    {SToken.STokenType, x => _serializer.Deserialize<SToken>(x)},
                                    {TToken.TTokenType, x => _serializer.Deserialize<TToken>(x)},
                                    {UToken.UTokenType, x => _serializer.Deserialize<UToken>(x)},
                                    {XToken.XTokenType, x => _serializer.Deserialize<XToken>(x)}
                                };
        }

        #endregion

        #region ISlidaTokenFactory<byte[]> Members

        public ISlidaToken ProduceToken(byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            TokenType tokenType = _serializer.GetTokenType(content);
            // Keys are matched by scanning with TokenType.Equals, so the match doesn't rely on
            // TokenType's hash code. FirstOrDefault returns null when nothing matches.
            Func<byte[], ISlidaToken> tokenConstructor =
                _tokenTypeMap.Where(x => x.Key.Equals(tokenType)).Select(x => x.Value).FirstOrDefault();
            if (tokenConstructor == null)
            {
                ISlidaToken unknownToken = new UnknownToken(content,
                                                            string.Format(
                                                                "No fitting token deserializer found for token type: {0}",
                                                                tokenType));
                return unknownToken;
            }

            // Deserialization errors propagate to the caller; BinaryTokenParser catches only
            // SlidaInvalidDataException from here.
            return tokenConstructor.Invoke(content);
        }

        #endregion
    }
}
