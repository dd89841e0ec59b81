/*
 * Presents the GZip-compressed form of a source stream as a read-only stream, compressing lazily
 * as the caller reads. Read copies bytes out of the current block held by a
 * GZipCompressedBufferSource. It asks for the next block only when the current one is used up, so
 * one call can span several blocks. A refill that yields no bytes ends the stream.
 */
using System;
using System.IO;


namespace VelnoLin.Tools.MediaFileIO
{
    public class GZipOnTheFlyCompressionStream : ReadOnlyStreamBase
    {
        private readonly GZipCompressedBufferSource _adapter;

        /// <summary>
        /// These are the unreturned bytes of the current block, always at its tail, so the next
        /// copy starts at EffectiveBufferLength minus this count.
        /// </summary>
        private int _availableBytes;


        public GZipOnTheFlyCompressionStream(Stream sourceStream)
        {
            _adapter = new GZipCompressedBufferSource(sourceStream);
        }

        public override int Read(byte[] buffer, int offset, int requestedBytes)
        {
            int aggregatedCopiedLength = 0;

            while (true)
            {
                if (_availableBytes > 0)
                {
                    int lengthToCopy = Math.Min(_availableBytes, requestedBytes);

                    // Example: with a block of 2,000,500 bytes and 500 still available, copying
                    // starts at index 2,000,000.
                    Buffer.BlockCopy(_adapter.CompressedDataBuffer, _adapter.EffectiveBufferLength - _availableBytes, buffer, offset, lengthToCopy);

                    aggregatedCopiedLength += lengthToCopy;
                    offset += lengthToCopy;
                    requestedBytes -= lengthToCopy;
                    _availableBytes -= lengthToCopy;

                    // If the request is not yet met, the loop refills and continues filling the
                    // same caller buffer.
                    if (requestedBytes == 0)
                    {
                        return aggregatedCopiedLength;
                    }
                }
                else
                {
                    _adapter.RefillBufferWithNextBlock();
                    _availableBytes = _adapter.EffectiveBufferLength;

                    // A 0-byte refill happens only after the source and the GZip trailer have been
                    // fully delivered, so the call returns whatever it copied so far, which may be
                    // 0.
                    if (_availableBytes == 0)
                    {
                        break;
                    }
                }
            }

            SetFinished();
            return aggregatedCopiedLength;
        }

        /// <summary>
        /// True once a refill found the source and its GZip trailer read to the end.
        /// </summary>
        public bool IsFinished { get; private set; }

        private void SetFinished()
        {
            IsFinished = true;
        }
    }
}
