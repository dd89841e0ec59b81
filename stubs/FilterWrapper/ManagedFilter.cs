// Stand-in for the native image filter library FilterWrapper (class ManagedFilter). Each filter works in place on
// a gray image of 8 or 16 bits per pixel, rows Stride bytes apart.
// What it does for real: Median (3x3 median), LowPass (3x3 mean) and Relief (emboss: the difference of the two
// diagonal neighbours around mid gray). The border pixels stay as they are.
// What not: Unsharp, CLAHE and DAK are the native library's own enhancement algorithms; here they leave the
// image unchanged (a plain pass-through).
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

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyUnsharpToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue,
            int radius1, int radius2, int amount, int threshold)
        {
        }

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyUnsharpToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue,
            int radius1, int radius2, int amount, int threshold)
        {
        }

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyCLAHEToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
        }

        /// <summary>Pass-through (see the top of this file).</summary>
        public static void ApplyCLAHEToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
        }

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

            private int[] Read()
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

            private void Write(int[] pixels)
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
