using System;
using System.Windows.Media;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Provides conversion methods between <see cref="PixelColorFormat"/> and <see cref="System.Windows.Media.PixelFormat"/>
    /// </summary>
    /// <remarks>IMPLEMENTATION NOTES: For any internal use within the package VelnoLin.Tools, please
    /// use original <see cref="System.Windows.Media.PixelFormat"/> as much as possible and only 
    /// use <see cref="PixelColorFormat"/> if building about FENTERIX-10! Therefore, Implicit conversion
    /// has been deliberately avoided on purpose as it would make usage of original <see cref="System.Windows.Media.PixelFormat"/>
    /// more complicated.</remarks>
    public static class PixelColorFormatExtensions
    {
        /// <summary>
        /// Converts this <see cref="PixelColorFormat"/> value into a corresponding 
        /// <see cref="System.Windows.Media.PixelFormat"/> value.
        /// </summary>
        /// <param name="pcf"></param>
        /// <returns></returns>
        /// <exception cref="FenterixInvalidArgumentException"></exception>
        public static PixelFormat ToPixelFormat(this PixelColorFormat pcf)
        {
            // Every supported value maps one to one onto the platform format with the same name.
            // ToPixelColorFormat reverses this mapping, so a new member has to be added to both
            // methods.
            switch (pcf)
            {
                case PixelColorFormat.BlackWhite: return PixelFormats.BlackWhite;
                case PixelColorFormat.Gray2: return PixelFormats.Gray2;
                case PixelColorFormat.Gray4: return PixelFormats.Gray4;
                case PixelColorFormat.Gray8: return PixelFormats.Gray8;
                case PixelColorFormat.Gray16: return PixelFormats.Gray16;
                // Undefined maps to PixelFormats.Default, and the reverse method maps Default back
                // to Undefined, so the round trip keeps the value.
                case PixelColorFormat.Undefined: return PixelFormats.Default;
                case PixelColorFormat.Indexed1: return PixelFormats.Indexed1;
                case PixelColorFormat.Indexed2: return PixelFormats.Indexed2;
                case PixelColorFormat.Indexed4: return PixelFormats.Indexed4;
                case PixelColorFormat.Indexed8: return PixelFormats.Indexed8;
                case PixelColorFormat.Rgb24: return PixelFormats.Rgb24;
                case PixelColorFormat.Bgr24: return PixelFormats.Bgr24;
                case PixelColorFormat.Bgr32: return PixelFormats.Bgr32;
                case PixelColorFormat.Bgra32: return PixelFormats.Bgra32;
                case PixelColorFormat.Rgb48: return PixelFormats.Rgb48;
                case PixelColorFormat.Rgba64: return PixelFormats.Rgba64;
                case PixelColorFormat.Pbgra32: return PixelFormats.Pbgra32;
            }

            // Reached for any value without a case, including undefined enum values cast from
            // integers.
            throw new FenterixInvalidArgumentException();
        }

        /// <summary>
        /// Converts the provided <see cref="System.Windows.Media.PixelFormat"/> into a corresponding
        /// <see cref="PixelColorFormat"/> value. If the pixel format is not supported by <see cref="PixelColorFormat"/>,
        /// this method will throw an exception.
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        /// <exception cref="FenterixInvalidArgumentException">If the pixel format is not supported by <see cref="PixelColorFormat"/>.</exception>
        public static PixelColorFormat ToPixelColorFormat(this PixelFormat pf)
        {
            // Default is checked first so that the reverse of the Undefined mapping is found
            // before any concrete format.
            if (pf.Equals(PixelFormats.Default)) return PixelColorFormat.Undefined;
            if (pf.Equals(PixelFormats.BlackWhite)) return PixelColorFormat.BlackWhite;
            if (pf.Equals(PixelFormats.Gray2)) return PixelColorFormat.Gray2;
            if (pf.Equals(PixelFormats.Gray4)) return PixelColorFormat.Gray4;
            if (pf.Equals(PixelFormats.Gray8)) return PixelColorFormat.Gray8;
            if (pf.Equals(PixelFormats.Gray16)) return PixelColorFormat.Gray16;
            if (pf.Equals(PixelFormats.Indexed1)) return PixelColorFormat.Indexed1;
            if (pf.Equals(PixelFormats.Indexed2)) return PixelColorFormat.Indexed2;
            if (pf.Equals(PixelFormats.Indexed4)) return PixelColorFormat.Indexed4;
            if (pf.Equals(PixelFormats.Indexed8)) return PixelColorFormat.Indexed8;
            if (pf.Equals(PixelFormats.Rgb24)) return PixelColorFormat.Rgb24;
            if (pf.Equals(PixelFormats.Bgr24)) return PixelColorFormat.Bgr24;
            if (pf.Equals(PixelFormats.Bgr32)) return PixelColorFormat.Bgr32;
            if (pf.Equals(PixelFormats.Bgra32)) return PixelColorFormat.Bgra32;
            if (pf.Equals(PixelFormats.Rgb48)) return PixelColorFormat.Rgb48;
            if (pf.Equals(PixelFormats.Rgba64)) return PixelColorFormat.Rgba64;
            // Formats with no PixelColorFormat member, such as the floating point and CMYK
            // platform formats, fall through to the exception below.
            if (pf.Equals(PixelFormats.Pbgra32)) return PixelColorFormat.Pbgra32;

            // No fallback to Undefined is made for unknown formats; callers have to handle this
            // exception or restrict their input to the formats listed above.
            throw new FenterixInvalidArgumentException();
        }
    }
}
