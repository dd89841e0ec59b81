/*
 * Turns a bitmap into an import stream source. The image is encoded to BMP in memory once, and
 * each request gets a fresh copy.
 */
using System.IO;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.ImportModule
{
   public class StaticStreamProvider : IStreamProvider
   {
      private readonly MemoryStream _stream;

      public StaticStreamProvider(BitmapSource bitmapSource)
      {
         // No file on disk backs this source, so the path is empty and a fixed BMP name is
         // reported.
         Filepath = string.Empty;
         Filename = "Clipboard.bmp";
         Extension = ".bmp";

         MemoryStream streamSource = new MemoryStream();
         BmpBitmapEncoder encoder = new BmpBitmapEncoder();
         encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
         encoder.Save(streamSource);
         // The stream is rewound so the first ProvideStream call copies from the start.
         streamSource.Position = 0;

         _stream = streamSource;
      }

      public string Filepath { get; private set; }

      public string Filename { get; private set; }

      public string Extension { get; private set; }

      public Stream ProvideStream()
      {
         // Capacity is only the initial buffer size. CopyTo copies from the current position to
         // the end.
         MemoryStream outStream = new MemoryStream((int)_stream.Capacity);
         _stream.CopyTo(outStream);

         // Both streams are rewound: the source so later calls copy the whole image again, and the
         // copy so the caller reads from the start.
         _stream.Position = 0;
         outStream.Position = 0;

         return outStream;
      }
   }
}
