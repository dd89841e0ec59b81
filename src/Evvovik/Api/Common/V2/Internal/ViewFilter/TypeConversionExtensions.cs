/*
 * Turns core 2D filter data and core pixel formats into the public API's ImageHeader and
 * PixelColorFormat values. The header conversion casts each size field to int and hands the format
 * to the enum overload, so an unmappable format makes both conversions fail together. Both methods
 * are extension methods named ToApiType, and the receiver's type picks which one runs.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Media;
using ApiType = Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    /// <summary>
    /// Maps core filter types onto the public API types.
    /// </summary>
    internal static class TypeConversionExtensions
    {
        /// <summary>
        /// The core dimensions are cast to int without a range check, so a value above int.MaxValue
        /// would not survive the cast.
        /// </summary>
        public static Evvovik.Api.Common.V2.ViewFilter.ImageHeader ToApiType(this IFilterData2D filterData2D)
        {
            // The format is converted while the constructor arguments are evaluated, so an
            // Undefined format throws ArgumentOutOfRangeException and no header is returned.
            return new Evvovik.Api.Common.V2.ViewFilter.ImageHeader(
                stride: (int) filterData2D.Stride,
                width: (int) filterData2D.Width,
                height: (int) filterData2D.Height,
                format: filterData2D.Format.ToApiType(),
                maxGrayValue: (int) filterData2D.MaxGrayValue);
        }

        /// <summary>
        /// Every defined format maps one to one by name; Undefined and any unknown value throw, so
        /// the API never sees an undefined format.
        /// </summary>
        public static ApiType.PixelColorFormat ToApiType(this PixelColorFormat fenterixPixelColorFormat)
        {
            // Each case returns the API member of the same name, so the mapping goes by name and
            // does not depend on the numeric values of either enum.
            switch (fenterixPixelColorFormat)
            {
                case PixelColorFormat.BlackWhite:
                    return ApiType.PixelColorFormat.BlackWhite;

                case PixelColorFormat.Gray2:
                    return ApiType.PixelColorFormat.Gray2;

                case PixelColorFormat.Gray4:
                    return ApiType.PixelColorFormat.Gray4;

                case PixelColorFormat.Gray8:
                    return ApiType.PixelColorFormat.Gray8;

                case PixelColorFormat.Gray16:
                    return ApiType.PixelColorFormat.Gray16;

                case PixelColorFormat.Indexed1:
                    return ApiType.PixelColorFormat.Indexed1;

                case PixelColorFormat.Indexed2:
                    return ApiType.PixelColorFormat.Indexed2;

                case PixelColorFormat.Indexed4:
                    return ApiType.PixelColorFormat.Indexed4;

                case PixelColorFormat.Indexed8:
                    return ApiType.PixelColorFormat.Indexed8;

                // Rgb24 and Bgr24 map to separate API values, so the header keeps the channel
                // order of the core data.
                case PixelColorFormat.Rgb24:
                    return ApiType.PixelColorFormat.Rgb24;

                case PixelColorFormat.Bgr24:
                    return ApiType.PixelColorFormat.Bgr24;

                case PixelColorFormat.Bgr32:
                    return ApiType.PixelColorFormat.Bgr32;

                case PixelColorFormat.Bgra32:
                    return ApiType.PixelColorFormat.Bgra32;

                case PixelColorFormat.Rgb48:
                    return ApiType.PixelColorFormat.Rgb48;

                case PixelColorFormat.Rgba64:
                    return ApiType.PixelColorFormat.Rgba64;

                case PixelColorFormat.Pbgra32:
                    return ApiType.PixelColorFormat.Pbgra32;

                // The exception records the parameter name and the rejected value, so a log shows
                // which format could not be mapped.
                case PixelColorFormat.Undefined:
                default:
                    throw new ArgumentOutOfRangeException(nameof(fenterixPixelColorFormat), fenterixPixelColorFormat, null);
            }
        }
    }
}
