// Stand-in part of FreeImage.NET: BMP, PNG, JPEG and GIF through System.Drawing (GDI+, libgdiplus under Mono).
// Real: 8-bit palette, 24-bit and 32-bit images are read as stored (other depths as 32 bit) and written as they
// are, with their resolution; 16-bit grey is written as its high byte, and JPEG, which holds no palette, as 24 bit.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    internal static class GdiCodec
    {
        public static void Load(FreeImageBitmap bitmap, byte[] data)
        {
            using (var source = new Bitmap(new MemoryStream(data)))
            {
                var format = source.PixelFormat;
                var bpp = format == PixelFormat.Format8bppIndexed ? 8 : format == PixelFormat.Format24bppRgb ? 24 : 32;
                uint[] palette = null;
                if (bpp == 8)
                {
                    palette = new uint[256];
                    var entries = source.Palette.Entries;
                    for (var i = 0; i < 256; i++) palette[i] = i < entries.Length ? (uint)entries[i].ToArgb() : 0xFF000000u;
                }
                bitmap.Allocate(source.Width, source.Height, bpp, FREE_IMAGE_TYPE.FIT_BITMAP, palette);
                var readFormat = bpp == 32 ? PixelFormat.Format32bppArgb : format;
                var locked = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, readFormat);
                try
                {
                    var row = new byte[source.Width * bpp / 8];
                    for (var y = 0; y < source.Height; y++)
                    {
                        Marshal.Copy(locked.Scan0 + y * locked.Stride, row, 0, row.Length);
                        Buffer.BlockCopy(row, 0, bitmap.Data, bitmap.RowOffset(y), row.Length);
                    }
                }
                finally
                {
                    source.UnlockBits(locked);
                }
                bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            }
        }

        public static void Save(FreeImageBitmap bitmap, Stream stream, FREE_IMAGE_FORMAT format)
        {
            var bpp = bitmap.ColorDepth == 16 || (format == FREE_IMAGE_FORMAT.FIF_JPEG && bitmap.ColorDepth == 8) ? 24 : bitmap.ColorDepth;
            var pixelFormat = bpp == 8 ? PixelFormat.Format8bppIndexed : bpp == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            using (var target = new Bitmap(bitmap.Width, bitmap.Height, pixelFormat))
            {
                if (bpp == 8)
                {
                    var palette = target.Palette;
                    for (var i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb((int)bitmap.Palette[i]);
                    target.Palette = palette;
                }
                var locked = target.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, pixelFormat);
                try
                {
                    var row = new byte[bitmap.Width * bpp / 8];
                    for (var y = 0; y < bitmap.Height; y++)
                    {
                        var at = bitmap.RowOffset(y);
                        if (bpp == bitmap.ColorDepth) Buffer.BlockCopy(bitmap.Data, at, row, 0, row.Length);
                        else
                            for (var x = 0; x < bitmap.Width; x++)
                            {
                                var c = bitmap.Colour(at + x * bitmap.BytesPerPixel);
                                row[3 * x] = (byte)c;
                                row[3 * x + 1] = (byte)(c >> 8);
                                row[3 * x + 2] = (byte)(c >> 16);
                            }
                        Marshal.Copy(row, 0, locked.Scan0 + y * locked.Stride, row.Length);
                    }
                }
                finally
                {
                    target.UnlockBits(locked);
                }
                target.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                target.Save(stream, format == FREE_IMAGE_FORMAT.FIF_BMP ? ImageFormat.Bmp
                    : format == FREE_IMAGE_FORMAT.FIF_PNG ? ImageFormat.Png
                    : format == FREE_IMAGE_FORMAT.FIF_GIF ? ImageFormat.Gif : ImageFormat.Jpeg);
            }
        }
    }
}
