using System;
using System.Windows.Media;
using PixelFormat = System.Windows.Media.PixelFormat;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    /// <summary>
    /// Shows the intensities of an image in colours: from the darkest to the brightest value the ramp runs through
    /// blue, cyan, green, yellow and red. The result is Bgra32, four bytes a pixel, rows without padding.
    /// </summary>
    public static class PseudoColorsConverter
    {
        private static readonly byte[][] Ramp =
        {
            new byte[] { 255, 0, 0 },   // blue (B, G, R)
            new byte[] { 255, 255, 0 }, // cyan
            new byte[] { 0, 255, 0 },   // green
            new byte[] { 0, 255, 255 }, // yellow
            new byte[] { 0, 0, 255 },   // red
        };

        public static byte[] ApplyPseudoColors(byte[] pixels, int width, int height, int stride, PixelFormat format, ushort maxValuePerChannel)
        {
            var result = new byte[width * height * 4];
            double max = Math.Max((int)maxValuePerChannel, 1);

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var intensity = Math.Min(1.0, Intensity(pixels, y * stride, x, format) / max);
                    var position = intensity * (Ramp.Length - 1);
                    var lower = (int)Math.Floor(position);
                    var upper = Math.Min(lower + 1, Ramp.Length - 1);
                    var fraction = position - lower;
                    var target = (y * width + x) * 4;
                    for (var channel = 0; channel < 3; channel++)
                        result[target + channel] = (byte)Math.Round(Ramp[lower][channel] + (Ramp[upper][channel] - Ramp[lower][channel]) * fraction);
                    result[target + 3] = 255;
                }
            }

            return result;
        }

        private static double Intensity(byte[] pixels, int rowStart, int x, PixelFormat format)
        {
            if (format == PixelFormats.Gray8)
                return pixels[rowStart + x];
            if (format == PixelFormats.Gray16)
                return BitConverter.ToUInt16(pixels, rowStart + 2 * x);

            var bytesPerPixel = format.BitsPerPixel / 8;
            var index = rowStart + bytesPerPixel * x;
            return 0.114 * pixels[index] + 0.587 * pixels[index + 1] + 0.299 * pixels[index + 2];
        }
    }
}
