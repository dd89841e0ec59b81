using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.MediaFileIO;

/// <summary>
/// A lightweight read-only stream used to read from multiple buffers as one contingious stream via <see cref="Read(byte[], int, int)"/>.
/// </summary>
public class MultiBufferStream : ReadOnlyStreamBase
{
    /// <summary>
    /// The buffers are read in list order. Reading position is kept as a buffer index plus an
    /// offset inside that buffer.
    /// </summary>
    private readonly IList<byte[]> _buffers;
    private int _sourceIndex;
    private int _sourceOffset;

    /// <summary>
    /// A lightweight read-only stream used to read from multiple buffers as one contingious stream via <see cref="Read(byte[], int, int)"/>.
    /// </summary>
    /// <param name="buffers">An ordered list of continguious buffers containing a file.</param>
    public MultiBufferStream(IList<byte[]> buffers)
    {
        _buffers = buffers;
        _sourceIndex = 0;
        _sourceOffset = 0;
    }

    /// <inheritdoc/>
    public override int Read(byte[] buffer, int offset, int requestedBytes)
    {
        int bytesRead = 0;

        while (bytesRead < requestedBytes)
        {
            // no more buffers left to read from.
            if (_sourceIndex >= _buffers.Count)
                break;

            byte[] sourceBuffer = _buffers[_sourceIndex];

            // The chunk is the smaller of what is left in this buffer and what is still requested,
            // so no copy ever crosses a buffer boundary.
            int remainingInSource = sourceBuffer.Length - _sourceOffset;
            int chunk = System.Math.Min(remainingInSource, requestedBytes - bytesRead);

            System.Buffer.BlockCopy(sourceBuffer, _sourceOffset, buffer, offset, chunk);

            bytesRead += chunk;
            offset += chunk;

            _sourceOffset += chunk;

            // done with current source chunk, move to next.
            if (remainingInSource <= chunk)
            {
                _sourceIndex++;
                _sourceOffset = 0;
            }
        }

        // This returns fewer bytes than requested only when every buffer has been read, and 0 once
        // the stream is at its end.
        return bytesRead;
    }
}
