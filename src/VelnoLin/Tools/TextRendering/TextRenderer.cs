using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace VelnoLin.Tools.TextRendering
{
    /// <summary>
    /// Renders the text of an annotation item as white letters on black (the compositor's default transparent
    /// gray) in the given pixel format, sized to the image that it is blended into.
    /// </summary>
    public sealed class TextRenderer
    {
        private const int TextRendererThreadTimeOut = 30000;

        public TextRenderer(TextAnnotationItem item, PixelFormat format, int maxWidth, int maxHeight)
        {
            ExceptionDispatchInfo failure = null;
            // WPF text rendering needs an STA thread, like the icon renderer.
            var thread = new Thread(() =>
            {
                try
                {
                    Render(item, format, maxWidth, maxHeight);
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            })
            {
                Name = "TextRendererThread",
                IsBackground = true
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TextRendererThreadTimeOut))
            {
                throw new TimeoutException(string.Format("The thread with name {0} did not terminate after specified amount of time.", thread.Name));
            }

            failure?.Throw();
        }

        public byte[] Pixels { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Stride { get; private set; }

        private void Render(TextAnnotationItem item, PixelFormat format, int maxWidth, int maxHeight)
        {
            // The letters are 5% of the smaller image side high, but never below 16 pixels.
            double emSize = Math.Max(16, Math.Min(maxWidth, maxHeight) * 0.05);
            var text = new FormattedText(item.Text ?? string.Empty, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), emSize, Brushes.White, 1.0);

            int width = Math.Max(1, Math.Min(maxWidth, (int)Math.Ceiling(text.WidthIncludingTrailingWhitespace)));
            int height = Math.Max(1, Math.Min(maxHeight, (int)Math.Ceiling(text.Height)));

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.Black, null, new Rect(0, 0, width, height));
                context.DrawText(text, new Point(0, 0));
            }

            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            int stride = width * ((format.BitsPerPixel + 7) / 8);
            var converted = new FormatConvertedBitmap(bitmap, format, null, 0.0);
            converted.Freeze();
            var pixels = new byte[stride * height];
            converted.CopyPixels(pixels, stride, 0);

            Pixels = pixels;
            Width = width;
            Height = height;
            Stride = stride;
        }
    }
}
