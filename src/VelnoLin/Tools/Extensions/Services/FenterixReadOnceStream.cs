using System;
using System.IO;

namespace VelnoLin.Tools.Extensions.Services
{
    /// <summary>
    /// A stream that a service hands out to be read once from start to end: it reads from the wrapped
    /// stream, does not seek or write, and releases the wrapped stream as soon as its end is read, so
    /// a file behind it is closed even when the reader does not dispose the stream.
    /// </summary>
    public class FenterixReadOnceStream : Stream
    {
        private Stream _innerStream;
        private long _position;

        public FenterixReadOnceStream(Stream innerStream)
        {
            _innerStream = innerStream ?? throw new ArgumentNullException(nameof(innerStream));
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // After the end was read the wrapped stream is gone, and every further read gives 0.
            if (_innerStream == null)
                return 0;

            var read = _innerStream.Read(buffer, offset, count);
            _position += read;
            if (read == 0 && count > 0)
                ReleaseInnerStream();

            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ReleaseInnerStream();

            base.Dispose(disposing);
        }

        private void ReleaseInnerStream()
        {
            _innerStream?.Dispose();
            _innerStream = null;
        }
    }
}
