/*
 * Converts an ExportableImage's encoded data to a chosen pixel format and writes it to disk as an
 * uncompressed TIFF or a BMP file. WriteImageFile asks ConvertToStream for a fully encoded
 * in-memory copy, logs the target path, then copies that copy into a file that is created or
 * overwritten. ConvertToStream decodes ImageData through a BitmapImage, converts it with a
 * FormatConvertedBitmap using the given format and optional palette, and encodes it as a single
 * frame.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using WELVEZA.Business;

namespace WELVEZA
{
    class ImageConverter
    {
        private readonly object _logger;
        public ImageConverter(ILogger logger)
        {
            _logger = logger;
        }

        public void WriteImageFile(string exportFilePath, string formatPostfix, ExportableImage image, PixelFormat destinationFormat, BitmapPalette destinationPalette = null)
        {
            using (var stream = ConvertToStream(image, formatPostfix, destinationFormat, destinationPalette))
            {
                ((ILogger)_logger).Info($"[ExportRasterImage] writing image to {exportFilePath}");
                // The file is opened only after encoding succeeds, so an unsupported ending or a
                // decoding failure throws before any file is created or truncated.
                using (var fileStream = new FileStream(exportFilePath, FileMode.Create))
                {
                    // Rewinding makes the copy start from the first byte whatever position the
                    // stream was left at.
                    stream.Position = 0;
                    stream.CopyTo(fileStream);
                }
            }
        }

        private static Stream ConvertToStream(object bitmapSource, object fileEnding, PixelFormat destinationFormat, BitmapPalette destinationPalette = null)
        {
            BitmapEncoder bitmapEncoder;

            // The match is exact and case-sensitive and needs the leading dot, so ".TIF" or "tif"
            // reaches the exception below.
            if ((string)fileEnding == ".tif" || (string)fileEnding == ".tiff")
            {
                bitmapEncoder = new TiffBitmapEncoder()
                {
                    Compression = TiffCompressOption.None
                };
            }
            else if ((string)fileEnding == ".bmp")
            {
                bitmapEncoder = new BmpBitmapEncoder();
            }
            else
            {
                throw new Exception($"Desired file ending not supported: {fileEnding}");
            }

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ((ExportableImage)bitmapSource).ImageData;
            bitmapImage.EndInit();
            // Freezing makes the decoded bitmap read-only before it becomes the conversion source.
            bitmapImage.Freeze();
            var convertedBitmap = new FormatConvertedBitmap();
            convertedBitmap.BeginInit();
            convertedBitmap.Source = bitmapImage;
            convertedBitmap.DestinationFormat = destinationFormat;
            // A null palette is the default here, for formats that need none.
            convertedBitmap.DestinationPalette = destinationPalette;
            convertedBitmap.EndInit();

            bitmapEncoder.Frames.Add(BitmapFrame.Create(convertedBitmap));

            // The encoded image is held fully in memory; the caller owns and disposes the returned
            // stream.
            var memoryStream = new MemoryStream();
            bitmapEncoder.Save(memoryStream);
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }
    }
}
