/*
 * Joins the files of a path list into one forward-only stream, reading each file to its end before
 * moving to the next in list order. Read opens files lazily through GetNextStream, which relies on
 * GetNextPath to advance a shared index and skip paths that do not exist on disk. Each opened file
 * is wrapped in a GZip decompressor when the compressed flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace VelnoLin.Tools.MediaFileIO
{
    #pragma warning disable 1591
    public class MultiFileStream : ReadOnlyStreamBase
    {
        /// <summary>
        /// Paths to the files that compose this stream.
        /// </summary>
        private readonly IList<string> _paths;
        private readonly bool _areCompressed;
        private Stream _currentFileStream;
        private int _currentIndex;

        public MultiFileStream(IList<string> paths, bool areCompressed)
        {
            _paths = paths;
            _areCompressed = areCompressed;
            // Starts before the first entry so the first increment in GetNextPath selects index 0.
            _currentIndex = -1;
        }

        public override int Read(byte[] buffer, int offset, int requestedBytes)
        {
            if (_currentFileStream == null)
            {
                _currentFileStream = GetNextStream();

                if (_currentFileStream == null)
                    return 0;
            }

            var bytesRead = _currentFileStream.Read(buffer, offset, requestedBytes);

            if (bytesRead != 0)
                return bytesRead;

            // reached end of this file, go to next file
            _currentFileStream.Close();
            _currentFileStream = null;

            // Retries with the next file, so an empty file is passed over and 0 is returned only
            // once no file remains.
            return Read(buffer, offset, requestedBytes);
        }

        private Stream GetNextStream()
        {
            while (true)
            {
                var path = GetNextPath();

                if (path == null)
                    return null;

                Stream readStream = File.OpenRead(path);

                return _areCompressed ? new GZipStream(readStream, CompressionMode.Decompress) : readStream;
            }
        }

        private string GetNextPath()
        {
            while (true)
            {
                _currentIndex++;

                if (_currentIndex >= _paths.Count)
                    return null;

                var path = _paths[_currentIndex];

                if (!File.Exists(path))
                    continue;

                return path;
            }
        }
    }
    #pragma warning restore 1591
}
