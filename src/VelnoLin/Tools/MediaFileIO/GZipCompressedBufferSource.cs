/*
 * Compresses a source stream with GZip one block at a time into a single reused byte array. Each
 * refill reads the source in 64000-byte chunks and feeds them to the compressor. It stops once
 * more than TARGET_LIMIT compressed bytes have reached the array, or once the source runs out. It
 * then publishes the length and rewinds for the next refill.
 */
using System.IO;
using System.IO.Compression;

namespace VelnoLin.Tools.MediaFileIO
{
    public class GZipCompressedBufferSource
    {
        private readonly Stream _source;

        private const int COPY_BUFFER_SIZE = 64000;

        private readonly byte[] _copyBuffer;

        private readonly MemoryStream _bufferStream;
        private readonly GZipStream    _compressor;

        private const int TARGET_LIMIT = 2000000;


        public GZipCompressedBufferSource(Stream source)
        {
            _source = source;
            _copyBuffer = new byte[COPY_BUFFER_SIZE];
            // The limit is checked only after a whole chunk is written, so the last write of a
            // block can run past it. A MemoryStream over a fixed array cannot grow, so this extra
            // room must absorb that overshoot.
            int overhead = 640000;

            CompressedDataBuffer = new byte[TARGET_LIMIT + overhead];

            _bufferStream = new MemoryStream(CompressedDataBuffer);
            // leaveOpen is true so that closing the compressor flushes the GZip trailer into the
            // buffer without closing _bufferStream, whose Position is read afterwards.
            _compressor = new GZipStream(_bufferStream, CompressionLevel.Fastest, true);
        }

        public byte[] CompressedDataBuffer { get; private set; }
        public int EffectiveBufferLength { get; private set; }


        public void RefillBufferWithNextBlock()
        {
            var repeat = true;

            while (repeat)
            {
                int copiedLengthFromSource = _source.Read(_copyBuffer, 0, COPY_BUFFER_SIZE);

                if (copiedLengthFromSource == 0)
                {
                    _compressor.Close();
                    repeat = false;
                }
                else
                {
                    _compressor.Write(_copyBuffer, 0, copiedLengthFromSource);

                    // Position counts only the compressed bytes the GZipStream has already handed
                    // to the buffer.
                    if (_bufferStream.Position > TARGET_LIMIT)
                    {
                        repeat = false;
                    }
                }
            }

            EffectiveBufferLength = (int) _bufferStream.Position;
            // Rewinding lets the next refill overwrite this block, so the caller must consume it
            // first. Once the source has ended, a further refill writes nothing and reports a
            // length of 0.
            _bufferStream.Position = 0;
        }
    }
}
