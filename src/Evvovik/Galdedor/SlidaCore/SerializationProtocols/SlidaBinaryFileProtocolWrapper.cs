/*
 * Serializes a token into one binary slida record. The record holds the encoded type, a zero byte,
 * then each field's encoded text followed by a zero byte, then the newline, all prefixed by a
 * two-byte length that includes itself. When the record would exceed what a UInt16 can hold, bytes
 * are removed from the token's less important fields and the record is built again. The second
 * attempt is marked as reentrant so that it cannot trim again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Galdedor.SlidaCore.Extensions;

namespace Evvovik.Galdedor.SlidaCore.SerializationProtocols
{
    /// <summary>
    /// This class transforms <see cref="ISlidaToken"/>s into file content like data.
    /// </summary>
    public class SlidaBinaryFileProtocolWrapper : ISlidaProtocolWrapper<Byte[]>
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// One zero byte, used after the type and after every field.
        /// </summary>
        private static readonly Byte[] _delimiterBytes = new Byte[1];

        public SlidaBinaryFileProtocolWrapper(Encoding encoding)
        {
            encoding.AssertNotNull(() => encoding);
            _encoding = encoding;
        }

        public Byte[] Wrap(ISlidaToken token)
        {
            if(token == null)
            {
                throw new ArgumentNullException("token");
            }
            // The first attempt may still trim fields if the record is too long.
            return Wrap(token, false);
        }

        private Byte[] Wrap(ISlidaToken token, Boolean reEntrance, List<Byte[]> limitedContentBytes = null)
        {
            var serializedTokenContent = new List<Byte>();
            var slidaType = _encoding.GetBytes(token.TokenType.ToString());
            serializedTokenContent.AddRange(slidaType);
            serializedTokenContent.AddRange(_delimiterBytes);

            // Null field values are encoded as empty strings. Trimmed fields passed in on reentry
            // replace the token's content.
            var contentBytes = limitedContentBytes ?? token.GetContentAsList().Select(x => _encoding.GetBytes(x ?? String.Empty)).ToList();
            // A field nulled by trimming becomes just its zero delimiter, so it stays as an empty
            // field and later fields keep their positions.
            serializedTokenContent.AddRange(contentBytes.SelectMany(v => v != null ? v.Concat(_delimiterBytes) : _delimiterBytes));
            serializedTokenContent.AddRange(_encoding.GetBytes(Environment.NewLine));
            
            // Two bytes are added for the length prefix itself. With a one-byte type, fields "AB"
            // and "" in a one-byte-per-character encoding, and a two-byte newline, the count is
            // 1+1+3+1+2=8, so the prefix stores 10.
            var completeLength = serializedTokenContent.Count() + 2;
            if (completeLength > UInt16.MaxValue)
            {
                if (reEntrance)
                {
                    // A second overflow after trimming ends the attempt instead of recursing
                    // again.
                    throw new Exception(String.Format("Unable to wrap token '{0}'. Wrap method reentered!", token));
                }

                return LimitSerializedBytesIfPossible(token, contentBytes, completeLength);
            }

            var length = BitConverter.GetBytes((UInt16)completeLength);
            // The prefix goes in front only after the final length is known.
            serializedTokenContent.InsertRange(0, length);

            return serializedTokenContent.ToArray();
        }

        private Byte[] LimitSerializedBytesIfPossible(ISlidaToken token, List<Byte[]> contentBytes, Int32 calculatedLength)
        {
            if (calculatedLength <= UInt16.MaxValue)
            {
                return Wrap(token, true);
            }

            // Dropping a field's bytes while keeping its delimiter lowers the record length by
            // exactly the field's byte length.
            var amountToCutOff = calculatedLength - UInt16.MaxValue;
            // Only non-empty fields listed in LessImportantFieldIndexes are considered, visited in
            // the order of that list.
            var lessImportantOrderedByteFields = contentBytes
                .Select((v, i) => new { Index = i, Value = v, Length = (v == null ? 0 : v.Length) })
                .Where(x => x.Length > 0 && token.LessImportantFieldIndexes.Contains(x.Index))
                .OrderBy(x => token.LessImportantFieldIndexes.IndexOf(x.Index));

            foreach(var field in lessImportantOrderedByteFields)
            {
                // Example: the record is over by 100 and the fields in priority order are 40 and
                // 200 bytes long. The first field is removed, leaving 60 to cut. The second is
                // then cut to its first 140 bytes.
                if (field.Length >= amountToCutOff)
                {
                    // this is it!
                    contentBytes[field.Index] = field.Value.Take(field.Length - amountToCutOff).ToArray();
                    amountToCutOff = 0;
                    break;
                }

                // remove this field.
                contentBytes[field.Index] = null;
                amountToCutOff = amountToCutOff - field.Length;
            }

            // When the listed fields together are too short to absorb the excess, the remaining
            // byte count is reported in the exception.
            if (amountToCutOff != 0)
            {
                throw new Sidexis.SlidaCore.Contracts.Exceptions.SlidaInvalidDataException(String.Format("The passed token '{0}' exceeds the max protocol size: '{1}'. Token is '{2}' byte(s) too long.", token, UInt16.MaxValue, amountToCutOff));
            }
            
            // try again, as reentrance is only allowed once.
            return Wrap(token, true, contentBytes);
        }
    }
}
