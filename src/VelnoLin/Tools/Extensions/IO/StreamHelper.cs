using System;
using System.ComponentModel;
using System.IO;

namespace VelnoLin.Tools.Extensions.IO
{
    public class StreamHelper
    {
        /// <summary>Starts an asynchronous copy of a stream to a destination stream. Does not close the stream. Callers are responsible for that.</summary>
        /// <param name="source">The stream to copy from.</param>
        /// <param name="destination">The stream to copy to.</param>
        /// <param name="completed">The code to execute when the copy is complete.</param>
        /// <param name="state">The state that will be passed along to the completed action.</param>
        public static void CopyStreamToStreamAsync(Stream source, Stream destination, Action<Stream, Stream, object, Exception> completed, object state)
        {
            // One buffer is shared by every cycle, which works only because each read waits for
            // the previous write to finish.
            var buffer = new byte[64 * 1024];
            // Captures the caller's synchronization context so the completed action is posted back
            // to it rather than run on a thread-pool thread.
            var asyncOp = AsyncOperationManager.CreateOperation(null);
            Action<Exception> done = exception =>
            {
                // if the completed action is not null, call it.
                if (completed != null)
                    asyncOp.Post((obj) => completed(source, destination, state, exception), null);
            };

            // the read callback is declared first so that it can refer to itself.
            AsyncCallback rc = null;
            rc = sourceReadResult =>
            {
                try
                {
                    var read = source.EndRead(sourceReadResult);
                    // A zero-byte read marks the end of the source; completion is reported with a
                    // null exception.
                    if (read <= 0)
                    {
                        // source emptied, we're done.
                        done(null);
                        return;
                    }

                    // attempt to write the last read data to the destination.
                    destination.BeginWrite(buffer, 0, read, writeResult =>
                    {
                        try
                        {
                            destination.EndWrite(writeResult);

                            // start another async cycle and pass it the ref to `rc` that we declared before.
                            source.BeginRead(buffer, 0, buffer.Length, rc, null);
                        }
                        catch (Exception ex)
                        {
                            done(ex);
                        }
                    }, null);
                }
                catch (Exception ex)
                {
                    done(ex);
                }
            };

            // kick off the async loop.
            source.BeginRead(buffer, 0, buffer.Length, rc, null);
        }

        /// <summary>
        /// Read stream to a byte array.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static byte[] LoadStream(Stream stream)
        {
            // The length is known only for seekable streams, so it presizes the buffer; a stream
            // longer than int.MaxValue overflows this cast.
            var ms = new MemoryStream((int)(stream.CanSeek ? stream.Length : 0));

            // Rewinding means a seekable stream is always read from the start, whatever its
            // current position.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            stream.CopyTo(ms);

            // When the buffer is exactly full, GetBuffer returns it without a copy; otherwise
            // ToArray trims the unused capacity so callers never see trailing zero bytes.
            return ms.Capacity != ms.Length ? ms.ToArray() : ms.GetBuffer();
        }
    }
}
