/*
 * Base for streams read front to back only: it reports reading as possible and seeking and writing
 * as not, and every position, length, resize, seek or write member throws NotSupportedException,
 * leaving Read to derived classes.
 */
using System;
using System.IO;

namespace VelnoLin.Tools.MediaFileIO
{
    #pragma warning disable 1591
    public abstract class ReadOnlyStreamBase : Stream
    {
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override long Length
        {
            get => throw new NotSupportedException();
        }
        
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does nothing instead of throwing, because a stream that never writes has nothing to
        /// flush.
        /// </summary>
        public override void Flush()
        {
        }
    }
    #pragma warning restore 1591
}
