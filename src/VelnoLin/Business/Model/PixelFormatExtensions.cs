using System;
using System.Windows.Media;

namespace VelnoLin.Business.Model
{
    /// <summary>
    /// Reads the luminosity (the density a measurement shows) of one pixel of a given format.
    /// </summary>
    public static class PixelFormatExtensions
    {
        /// <summary>
        /// The reader of one pixel's luminosity from a buffer at a byte offset: grey values as they are (8 or 16
        /// bits, little endian), colour pixels as the weighted sum of their channels (0.299 R + 0.587 G + 0.114 B);
        /// null for a format without one (indexed or below 8 bits a pixel).
        /// </summary>
        public static Func<byte[], int, double> GetLuminosityComputation(this PixelFormat format)
        {
            if (format == PixelFormats.Gray8)
                return (data, offset) => data[offset];
            if (format == PixelFormats.Gray16)
                return (data, offset) => BitConverter.ToUInt16(data, offset);
            if (format == PixelFormats.Gray32Float)
                return (data, offset) => BitConverter.ToSingle(data, offset);
            if (format == PixelFormats.Bgr24 || format == PixelFormats.Bgr32 || format == PixelFormats.Bgra32 || format == PixelFormats.Pbgra32)
                return (data, offset) => Weigh(data[offset + 2], data[offset + 1], data[offset]);
            if (format == PixelFormats.Rgb24)
                return (data, offset) => Weigh(data[offset], data[offset + 1], data[offset + 2]);
            if (format == PixelFormats.Rgb48)
                return (data, offset) => Weigh(BitConverter.ToUInt16(data, offset), BitConverter.ToUInt16(data, offset + 2), BitConverter.ToUInt16(data, offset + 4));
            return null;
        }

        private static double Weigh(double red, double green, double blue)
        {
            return 0.299 * red + 0.587 * green + 0.114 * blue;
        }
    }
}
