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

        /// <summary>
        /// The cursor of a drag of count items: the first item's brush at the given size, with the
        /// count in its corner when more than one item is dragged.
        /// </summary>
        public static Cursor GetCustomCursor(Brush brush, Size size, int count)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(brush, null, new Rect(size));
                if (count > 1)
                {
                    var text = new FormattedText(count.ToString(), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 16, Brushes.White);
                    context.DrawRectangle(Brushes.Black, null, new Rect(0, 0, text.Width + 8, text.Height + 4));
                    context.DrawText(text, new Point(4, 2));
                }
            }

            var image = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            image.Render(visual);
            return GetCustomCursor(image, size);
        }
    }
}
