using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Presentation.MediaManagement.Helper
{
    /// <summary>
    /// Turns a rendered image into a mouse cursor: the image, PNG encoded, in a cursor file whose hot spot is the
    /// middle of the given size, so the dragged item hangs centred under the mouse.
    /// </summary>
    internal static class CustomCursorPreparer
    {
        public static Cursor GetCustomCursor(ImageSource image, Size size)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image));
            var png = new MemoryStream();
            encoder.Save(png);

            var cursorFile = new MemoryStream();
            var writer = new BinaryWriter(cursorFile);
            // The cursor directory: reserved, type 2 (cursor), one image.
            writer.Write((ushort)0);
            writer.Write((ushort)2);
            writer.Write((ushort)1);
            // The image's entry: width and height (0 stands for 256 and more), no palette, the hot spot, the size
            // and the offset of the image data that follows the 22 bytes of directory and entry.
            writer.Write((byte)(size.Width >= 256 ? 0 : (int)size.Width));
            writer.Write((byte)(size.Height >= 256 ? 0 : (int)size.Height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((ushort)Math.Max(0, size.Width / 2));
            writer.Write((ushort)Math.Max(0, size.Height / 2));
            writer.Write((uint)png.Length);
            writer.Write((uint)22);
            writer.Write(png.ToArray());
            writer.Flush();
            cursorFile.Position = 0;
            return new Cursor(cursorFile);
        }
    }
}
