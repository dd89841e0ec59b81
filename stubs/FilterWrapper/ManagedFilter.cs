// Stand-in for the native image filter library FilterWrapper (class ManagedFilter). Each filter works in place on
// a gray image of 8 or 16 bits per pixel, rows Stride bytes apart.
// What it does for real: Median (3x3 median), LowPass (3x3 mean) and Relief (emboss: the difference of the two
// diagonal neighbours around mid gray), whose border pixels stay as they are; Unsharp (unsharp masking) and CLAHE
// (contrast-limited adaptive histogram equalisation) on the whole image.
// Unsharp: the callers pass the parameters of UnsharpFilterParameters (defaults 2000, 0, 1500, 0), read here as
// Gaussian radii (sigma) and amount in thousandths and the threshold in gray values: the mask is the image
// smoothed with Radius2 (the image itself when 0) less the image smoothed with Radius1, and each pixel whose mask
// reaches the threshold gets Amount times its mask added.
// CLAHE: no parameters beyond the gray range; an 8 x 8 grid of tiles, a clip limit of 2 times the mean bin count
// (at most 4096 bins), the clipped excess spread over all bins, each pixel mapped between the four nearest tile
// centres.
// What not: DAK is the native library's own algorithm, of which its callers and names say nothing; here it leaves
// the image unchanged (a plain pass-through).
using System;
using System.Runtime.InteropServices;

namespace FilterWrapper
{
    public static class ManagedFilter
    {
        public static void ApplyMedianToGray8(IntPtr data, uint width, uint height, uint stride) =>
            Median(new GrayImage(data, width, height, stride, 1), byte.MaxValue);

        public static void ApplyMedianToGray16(IntPtr data, uint width, uint height, uint stride) =>
            Median(new GrayImage(data, width, height, stride, 2), ushort.MaxValue);

        public static void ApplyLowPassToGray8(IntPtr data, uint width, uint height, uint stride) =>
            LowPass(new GrayImage(data, width, height, stride, 1), byte.MaxValue);

        public static void ApplyLowPassToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue) =>
            LowPass(new GrayImage(data, width, height, stride, 2), maxGrayValue);

        public static void ApplyReliefToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue) =>
            Relief(new GrayImage(data, width, height, stride, 1), Math.Min(maxGrayValue, byte.MaxValue));

        public static void ApplyReliefToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue) =>
            Relief(new GrayImage(data, width, height, stride, 2), maxGrayValue);

        public static void ApplyUnsharpToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue,
            int radius1, int radius2, int amount, int threshold) =>
            Unsharp(new GrayImage(data, width, height, stride, 1), GrayRange(maxGrayValue, byte.MaxValue), radius1, radius2, amount, threshold);

        public static void ApplyUnsharpToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue,
            int radius1, int radius2, int amount, int threshold) =>
            Unsharp(new GrayImage(data, width, height, stride, 2), GrayRange(maxGrayValue, ushort.MaxValue), radius1, radius2, amount, threshold);

        public static void ApplyCLAHEToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue) =>
            Clahe(new GrayImage(data, width, height, stride, 1), GrayRange(maxGrayValue, byte.MaxValue));

        public static void ApplyCLAHEToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue) =>
            Clahe(new GrayImage(data, width, height, stride, 2), GrayRange(maxGrayValue, ushort.MaxValue));

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyDAKToGray8(IntPtr data, uint width, uint height, uint stride)
        {
        }

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyDAKToGray16(IntPtr data, uint width, uint height, uint stride)
        {
        }

        private static void Median(GrayImage image, uint max)
        {
            var window = new int[9];
            image.Apply3x3(max, (source, x, y) =>
            {
                var n = 0;
                for (var dy = -1; dy <= 1; dy++)
                    for (var dx = -1; dx <= 1; dx++)
                        window[n++] = source[(y + dy) * image.Width + x + dx];
                Array.Sort(window);
                return window[4];
            });
        }

        private static void LowPass(GrayImage image, uint max)
        {
            image.Apply3x3(max, (source, x, y) =>
            {
                var sum = 0;
                for (var dy = -1; dy <= 1; dy++)
                    for (var dx = -1; dx <= 1; dx++)
                        sum += source[(y + dy) * image.Width + x + dx];
                return (sum + 4) / 9;
            });
        }

        private static void Relief(GrayImage image, uint max)
        {
            var mid = (int)(max / 2);
            image.Apply3x3(max, (source, x, y) =>
                source[(y + 1) * image.Width + x + 1] - source[(y - 1) * image.Width + x - 1] + mid);
        }

        /// <summary>The highest gray value: the caller's, within the pixel type; the type's own when none is given.</summary>
        private static int GrayRange(uint maxGrayValue, int typeMax) =>
            maxGrayValue == 0 ? typeMax : (int)Math.Min(maxGrayValue, (uint)typeMax);

        private static void Unsharp(GrayImage image, int max, int radius1, int radius2, int amount, int threshold)
        {
            var source = image.Read();
            var wide = Gaussian(source, image.Width, image.Height, radius1 / 1000.0);
            var narrow = Gaussian(source, image.Width, image.Height, radius2 / 1000.0);
            var target = new int[source.Length];
            for (var i = 0; i < source.Length; i++)
            {
                var mask = narrow[i] - wide[i];
                var value = Math.Abs(mask) >= threshold ? source[i] + amount / 1000.0 * mask : source[i];
                target[i] = (int)Math.Max(0, Math.Min(max, Math.Round(value)));
            }
            image.Write(target);
        }

        /// <summary>The image smoothed with a Gaussian of the given sigma (rows, then columns; edges repeated).</summary>
        private static double[] Gaussian(int[] pixels, int width, int height, double sigma)
        {
            var result = Array.ConvertAll(pixels, p => (double)p);
            if (sigma <= 0)
                return result;
            var reach = (int)Math.Ceiling(3 * sigma);
            var kernel = new double[2 * reach + 1];
            var sum = 0.0;
            for (var k = -reach; k <= reach; k++)
                sum += kernel[k + reach] = Math.Exp(-k * k / (2 * sigma * sigma));
            for (var k = 0; k < kernel.Length; k++)
                kernel[k] /= sum;
            var temp = new double[result.Length];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var value = 0.0;
                    for (var k = -reach; k <= reach; k++)
                        value += kernel[k + reach] * result[y * width + Math.Max(0, Math.Min(width - 1, x + k))];
                    temp[y * width + x] = value;
                }
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var value = 0.0;
                    for (var k = -reach; k <= reach; k++)
                        value += kernel[k + reach] * temp[Math.Max(0, Math.Min(height - 1, y + k)) * width + x];
                    result[y * width + x] = value;
                }
            return result;
        }

        private static void Clahe(GrayImage image, int max)
        {
            const int grid = 8;
            const double clipFactor = 2.0;
            var source = image.Read();
            int width = image.Width, height = image.Height;
            if (width == 0 || height == 0)
                return;
            var bins = Math.Min(max + 1, 4096);
            Func<int, int> binOf = v => (int)((long)Math.Min(Math.Max(v, 0), max) * bins / (max + 1));
            int tilesX = Math.Min(grid, width), tilesY = Math.Min(grid, height);
            int tileWidth = (width + tilesX - 1) / tilesX, tileHeight = (height + tilesY - 1) / tilesY;
            tilesX = (width + tileWidth - 1) / tileWidth;
            tilesY = (height + tileHeight - 1) / tileHeight;

            // The mapping of each tile: its clipped histogram, summed up and scaled to 0..max.
            var maps = new double[tilesX * tilesY][];
            for (var ty = 0; ty < tilesY; ty++)
                for (var tx = 0; tx < tilesX; tx++)
                {
                    var histogram = new double[bins];
                    int x0 = tx * tileWidth, y0 = ty * tileHeight;
                    int x1 = Math.Min(width, x0 + tileWidth), y1 = Math.Min(height, y0 + tileHeight);
                    for (var y = y0; y < y1; y++)
                        for (var x = x0; x < x1; x++)
                            histogram[binOf(source[y * width + x])]++;
                    var count = (x1 - x0) * (y1 - y0);
                    var limit = Math.Max(1.0, clipFactor * count / bins);
                    var excess = 0.0;
                    for (var b = 0; b < bins; b++)
                        if (histogram[b] > limit)
                        {
                            excess += histogram[b] - limit;
                            histogram[b] = limit;
                        }
                    var map = new double[bins];
                    var cumulative = 0.0;
                    for (var b = 0; b < bins; b++)
                    {
                        cumulative += histogram[b] + excess / bins;
                        map[b] = cumulative * max / count;
                    }
                    maps[ty * tilesX + tx] = map;
                }

            // Each pixel: the mappings of the four nearest tile centres, weighted by its distance to them.
            var target = new int[source.Length];
            for (var y = 0; y < height; y++)
            {
                var gy = Math.Max(0, Math.Min(tilesY - 1, (y + 0.5) / tileHeight - 0.5));
                int ty0 = (int)gy, ty1 = Math.Min(tilesY - 1, ty0 + 1);
                var fy = gy - ty0;
                for (var x = 0; x < width; x++)
                {
                    var gx = Math.Max(0, Math.Min(tilesX - 1, (x + 0.5) / tileWidth - 0.5));
                    int tx0 = (int)gx, tx1 = Math.Min(tilesX - 1, tx0 + 1);
                    var fx = gx - tx0;
                    var b = binOf(source[y * width + x]);
                    var value = (1 - fy) * ((1 - fx) * maps[ty0 * tilesX + tx0][b] + fx * maps[ty0 * tilesX + tx1][b])
                                + fy * ((1 - fx) * maps[ty1 * tilesX + tx0][b] + fx * maps[ty1 * tilesX + tx1][b]);
                    target[y * width + x] = (int)Math.Max(0, Math.Min(max, Math.Round(value)));
                }
            }
            image.Write(target);
        }

        /// <summary>A gray image in unmanaged memory, read into and written back from an int array.</summary>
        private sealed class GrayImage
        {
            private readonly IntPtr _data;
            private readonly int _stride;
            private readonly int _bytesPerPixel;

            public GrayImage(IntPtr data, uint width, uint height, uint stride, int bytesPerPixel)
            {
                if (data == IntPtr.Zero)
                    throw new ArgumentNullException(nameof(data));
                if (stride < width * bytesPerPixel)
                    throw new ArgumentException("the stride is shorter than a row", nameof(stride));
                _data = data;
                Width = (int)width;
                Height = (int)height;
                _stride = (int)stride;
                _bytesPerPixel = bytesPerPixel;
            }

            public int Width { get; }

            public int Height { get; }

            /// <summary>Sets every inner pixel to filter(copy of the image, x, y), clamped to 0..max.</summary>
            public void Apply3x3(uint max, Func<int[], int, int, int> filter)
            {
                if (Width < 3 || Height < 3)
                    return;
                var source = Read();
                var target = (int[])source.Clone();
                for (var y = 1; y < Height - 1; y++)
                    for (var x = 1; x < Width - 1; x++)
                        target[y * Width + x] = (int)Math.Max(0, Math.Min(max, filter(source, x, y)));
                Write(target);
            }

            public int[] Read()
            {
                var pixels = new int[Width * Height];
                var row = new byte[Width * _bytesPerPixel];
                for (var y = 0; y < Height; y++)
                {
                    Marshal.Copy(_data + y * _stride, row, 0, row.Length);
                    for (var x = 0; x < Width; x++)
                        pixels[y * Width + x] = _bytesPerPixel == 1 ? row[x] : BitConverter.ToUInt16(row, 2 * x);
                }
                return pixels;
            }

            public void Write(int[] pixels)
            {
                var row = new byte[Width * _bytesPerPixel];
                for (var y = 0; y < Height; y++)
                {
                    for (var x = 0; x < Width; x++)
                    {
                        var value = pixels[y * Width + x];
                        if (_bytesPerPixel == 1)
                        {
                            row[x] = (byte)value;
                        }
                        else
                        {
                            row[2 * x] = (byte)value;
                            row[2 * x + 1] = (byte)(value >> 8);
                        }
                    }
                    Marshal.Copy(row, 0, _data + y * _stride, row.Length);
                }
            }
        }
    }
}
