/*
 * Immutable description of a raw pixel buffer: a pointer, width, height, row stride, pixel format
 * and the largest input pixel value. The setters are private, so every value is fixed at
 * construction, and only the pointer is kept, not the memory it addresses.
 */
using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    public class QuatatoFilterData
    {
        public QuatatoFilterData(IntPtr dataPointer, uint maxValue, Int32 stride, int width, int height, PixelFormat format)
        {
            DataPtr = dataPointer;
            MaxValue = maxValue;
            Stride = stride;
            Width = width;
            Height = height;
            Format = format;
        }

        public IntPtr DataPtr { get; private set; }
        public uint MaxValue { get; private set; } // max value of input pixels
        public Int32 Stride { get; private set; } // Bytes per line
        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat Format { get; private set; }
    }
}
