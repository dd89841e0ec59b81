/*
 * Serves one bitmap as a BMP file stream under the fixed name Clipboard.bmp, with an empty file
 * path. The image is encoded once into a memory stream at construction, and ProvideStream hands
 * out an independent copy on each call.
 */
using System.IO;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils
{
    public class StaticStreamProvider : IStreamProvider
    {
        private readonly MemoryStream _stream;
        public StaticStreamProvider(BitmapSource bitmapSource)
        {
            Filepath = string.Empty;
            Filename = "Clipboard.bmp";
            Extension = ".bmp";

            var stream = new MemoryStream();
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
            stream.Position = 0;
            _stream = stream;
        }
        public string Filepath { get; private set; }
        public string Filename { get; private set; }
        public string Extension { get; private set; }

        public Stream ProvideStream()
        {
            var clonedStream = new MemoryStream(_stream.Capacity);
            _stream.CopyTo(clonedStream);
            // Rewinding the source after copying lets the next call copy from the start again. The
            // caller owns the returned copy.
            _stream.Position = 0;
            clonedStream.Position = 0;
            return clonedStream;
        }
    }
}
