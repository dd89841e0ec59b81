/*
 * Parses one binary slida record back into a token. A record starts with a two-byte length
 * counting the whole record, followed by a one-byte type and a zero byte. Each field follows as
 * encoded text ending in a zero byte, and the record may end with a newline. UnWrap first checks
 * the declared length against the actual length. It then splits the bytes after the header on zero
 * and passes each field's text to the token's Populate by position.
 */
using System;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.Exceptions;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Galdedor.SlidaCore.SerializationProtocols
{
    /// <summary>
    /// This class transforms byte content into an <see cref="ISlidaToken"/>.
    /// </summary>
    public class SlidaBinaryFileProtocolUnWrapper : ISlidaProtocolUnWrapper<Byte[]>
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// True when records still end in the newline bytes written by the wrapper, which changes
        /// both the expected length and the number of chunks.
        /// </summary>
        private readonly Boolean _sourceContainsNewLineTermination;

        public SlidaBinaryFileProtocolUnWrapper(Encoding encoding, Boolean sourceContainsNewLineTermination)
        {
            _encoding = encoding;
            _sourceContainsNewLineTermination = sourceContainsNewLineTermination;
        }

        public TResult UnWrap<TResult>(Byte[] source) where TResult : ISlidaToken, new()
        {
            var realLength = source.Length;
            // The declared length counts the newline. When the source has it stripped, the newline
            // length is subtracted. A record declaring 12 bytes, with a two-character newline,
            // must therefore be 10 bytes long.
            var slidaCompliantLength = GetLength(source) - (_sourceContainsNewLineTermination ? 0 : Environment.NewLine.Length);
            if (realLength != slidaCompliantLength)
            {
                throw new SlidaInvalidDataException(String.Format("The specified length in the Token is {0} but the real length is {1}", slidaCompliantLength, realLength));
            }

            try
            {
                // Skipping four bytes drops the length, the type byte and its zero delimiter.
                // Every field ends in a zero, so the split yields one chunk per field plus, if
                // present, the newline as a last chunk.
                var contentAsListOfBytes = source.Skip(4).ToArray().Split(new Byte[1]);
                // The newline chunk is left out so that only fields are populated. Two adjacent
                // zeros give an empty field, which populates as an empty string.
                var chunksToPopulate = _sourceContainsNewLineTermination ? contentAsListOfBytes.Count() - 1 : contentAsListOfBytes.Count();

                var result = new TResult();
                for (int i = 0; i < chunksToPopulate; i++)
                {
                    result.Populate(i, _encoding.GetString(contentAsListOfBytes[i], 0, contentAsListOfBytes[i].Length));
                }

                return result;
            }
            catch (Exception e)
            {
                // Any parsing or Populate failure is rethrown as SlidaInvalidDataException
                // carrying only the original message.
                throw new SlidaInvalidDataException(e.Message);
            }
        }

        public Byte[] GetTokenType(Byte[] content)
        {
            if (content.Length < 4)
            {
                throw new SlidaInvalidDataException(String.Format("The passed token content is too short {0}", content.Length));
            }
            // The type is the single byte after the two length bytes. At least four bytes are
            // required so that the zero after the type is also present.
            return new ArraySegment<Byte>(content, 2, 1).ToArray();
        }

        private static Int32 GetLength(Byte[] content)
        {
            if (content.Length < 2)
            {
                throw new SlidaInvalidDataException(String.Format("The passed token content is too short {0}", content.Length));
            }
            // BitConverter reads the two bytes in the machine's byte order, matching
            // BitConverter.GetBytes in the wrapper.
            return BitConverter.ToUInt16(content, 0);
        }
    }
}
