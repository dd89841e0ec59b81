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
            switch (fenterixPixelColorFormat)
            {
                case PixelColorFormat.UnsignedBitmap1:
                    return ApiType.PixelColorFormat.UnsignedBitmap1;

                case PixelColorFormat.UnsignedBitmap4:
                    return ApiType.PixelColorFormat.UnsignedBitmap4;

                case PixelColorFormat.UnsignedBitmap8:
                    return ApiType.PixelColorFormat.UnsignedBitmap8;

                case PixelColorFormat.UnsignedBitmap16:
                    return ApiType.PixelColorFormat.UnsignedBitmap16;

                case PixelColorFormat.UnsignedBitmap24:
                    return ApiType.PixelColorFormat.UnsignedBitmap24;

                case PixelColorFormat.Unsigned64Bit:
                    return ApiType.PixelColorFormat.Unsigned64Bit;

                case PixelColorFormat.Unsigned96Bit:
                    return ApiType.PixelColorFormat.Unsigned96Bit;

                case PixelColorFormat.Unsigned128Bit:
                    return ApiType.PixelColorFormat.Unsigned128Bit;

                case PixelColorFormat.Unsigned768Bit:
                    return ApiType.PixelColorFormat.Unsigned768Bit;

                case PixelColorFormat.Float32Bit:
                    return ApiType.PixelColorFormat.Float32Bit;

                case PixelColorFormat.Float64Bit:
                    return ApiType.PixelColorFormat.Float64Bit;

                case PixelColorFormat.Float96Bit:
                    return ApiType.PixelColorFormat.Float96Bit;

                case PixelColorFormat.Float128Bit:
                    return ApiType.PixelColorFormat.Float128Bit;

                case PixelColorFormat.Float256Bit:
                    return ApiType.PixelColorFormat.Float256Bit;

                case PixelColorFormat.Float768Bit:
                    return ApiType.PixelColorFormat.Float768Bit;

                case PixelColorFormat.Float1024Bit:
                    return ApiType.PixelColorFormat.Float1024Bit;

                case PixelColorFormat.Undefined:
                default:
                    throw new ArgumentOutOfRangeException(nameof(fenterixPixelColorFormat), fenterixPixelColorFormat, null);
            }
        }
    }
}
