using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.IO
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the whole stream in one block sized to input.Length, so input must support Length.
        /// Calls written as instance calls bind to Stream.CopyTo instead, because instance methods
        /// take precedence over extensions.
        /// </summary>
        public static void CopyTo(this Stream input, Stream output)
        {
            byte[] buffer = new byte[input.Length];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Attempts to read the entire <paramref name="sourceStream"/> into a new <see cref="byte"/> array.
        /// </summary>
        /// <param name="sourceStream">The source stream to read from.</param>
        /// <param name="length">The optional initial capacity of the buffer used to read <paramref name="sourceStream"/>.</param>
        public static byte[] ReadAllBytes(this Stream sourceStream, int length = default)
        {
            if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));

            // ToArray returns every byte in the stream regardless of its current Position, and
            // leaves Position unchanged.
            if (sourceStream is MemoryStream msSource)
                return msSource.ToArray();
            
            // Seekable sources are rewound so the whole stream is read. Non-seekable sources are
            // read only from their current position onward.
            if (sourceStream.CanSeek && sourceStream.Position != 0)
                sourceStream.Position = 0;

            // A length of 0 lets the buffer grow as needed. A negative length makes the
            // MemoryStream constructor throw.
            using var ms = new MemoryStream(length);
            // This binds to the instance method Stream.CopyTo, not to the extension above.
            sourceStream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Attempts to read the entire <paramref name="sourceStream"/> into a new <see cref="byte"/> array.
        /// </summary>
        /// <param name="sourceStream">The source stream to read from.</param>
        /// <param name="length">The optional initial capacity of the buffer used to read <paramref name="sourceStream"/>.</param>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream sourceStream, int length = default)
        {
            if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));

            if (sourceStream is MemoryStream msSource)
                return msSource.ToArray();
            
            if (sourceStream.CanSeek && sourceStream.Position != 0)
                sourceStream.Position = 0;

            using var ms = new MemoryStream(length);
            await sourceStream.CopyToAsync(ms).ConfigureAwait(false);
            return ms.ToArray();
        }

        /// <summary>
        /// Attempts to read the rest of a stream into a <see cref="string"/> using the provided <paramref name="encoding"/>.
        /// <see cref="Encoding.UTF8"/> is used if <paramref name="encoding"/> is not specified by the caller.
        /// </summary>
        /// <returns>The text read, or <c>null</c> if <paramref name="stream"/> is <c>null</c>.</returns>
        public static async Task<string> ReadAsStringAsync(this Stream stream, Encoding encoding = default)
        {
            if (stream == null)
                return default;

            // default for a reference type is null, so this only replaces a missing encoding.
            if (encoding == default)
                encoding = Encoding.UTF8;

            // Disposing the reader also disposes the stream, so callers cannot use it afterwards.
            using var reader = new StreamReader(stream, encoding);
            return await reader.ReadToEndAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Attempts to read the entire <paramref name="sourceStream"/> into a new <see cref="MemoryStream"/>.
        /// The caller is responsible for disposing the <see cref="MemoryStream"/>.
        /// </summary>
        /// <param name="sourceStream">The source to read from.</param>
        public static MemoryStream ToMemoryStream(this Stream sourceStream)
        {
            if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));

            MemoryStream ms;

            // The caller's own instance is returned, not a copy, with its Position untouched.
            // Disposing the result disposes the caller's stream.
            if (sourceStream is MemoryStream msSource)
                return msSource;

            if (sourceStream.CanSeek && sourceStream.Position != 0)
                sourceStream.Position = 0;

            ms = new MemoryStream();
            sourceStream.CopyTo(ms);
            // Rewinds after copying so the result can be read from the start immediately.
            ms.Position = 0;
            return ms;
        }
        
        /// <summary>
        /// Attempts to read the entire <paramref name="sourceStream"/> into a new <see cref="MemoryStream"/>.
        /// The caller is responsible for disposing the <see cref="MemoryStream"/>.
        /// </summary>
        /// <param name="sourceStream">The source to read from.</param>
        public static async Task<MemoryStream> ToMemoryStreamAsync(this Stream sourceStream)
        {
            if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));

            MemoryStream ms;

            // The caller's own instance is returned, not a copy. Disposing the result disposes the
            // caller's stream.
            if (sourceStream is MemoryStream msSource)
                return msSource;
            
            if (sourceStream.CanSeek && sourceStream.Position != 0)
                sourceStream.Position = 0;

            ms = new MemoryStream();
            await sourceStream.CopyToAsync(ms).ConfigureAwait(false);
            ms.Position = 0;
            return ms;
        }
    }
}
