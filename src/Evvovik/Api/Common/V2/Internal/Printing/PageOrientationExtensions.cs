/*
 * Converts page orientation values in both directions between the rendering library's enum and the
 * API's enum. Auto and Automatic are paired, while Portrait and Landscape map by name. Each
 * direction is a plain switch with no shared state, and a value outside those three cases throws
 * NotSupportedException instead of being coerced to a default.
 */
using System;
using VelnoLin.Presentation.Printing.Contracts;
using ApiCommon = Evvovik.Api.Common.V2;

namespace Evvovik.Api.Common.V2.Internal.Printing
{
    internal static class PageOrientationExtensions
    {
        public static ApiCommon.Printing.PageOrientation ToApiPageOrientation(this PageOrientation fenterixPageOrientation)
        {
            switch (fenterixPageOrientation)
            {
                case PageOrientation.Auto:
                    return ApiCommon.Printing.PageOrientation.Automatic;
                case PageOrientation.Portrait:
                    return ApiCommon.Printing.PageOrientation.Portrait;
                case PageOrientation.Landscape:
                    return ApiCommon.Printing.PageOrientation.Landscape;
                // Reached by any other value, including an integer cast to the enum that names no
                // member.
                default:
                    throw new NotSupportedException(String.Format("The page orientation {0} is not supported.", fenterixPageOrientation));
            }
        }

        public static PageOrientation ToFenterixPageOrientation(this ApiCommon.Printing.PageOrientation apiPageOrientation)
        {
            switch (apiPageOrientation)
            {
                case ApiCommon.Printing.PageOrientation.Automatic:
                    return PageOrientation.Auto;
                case ApiCommon.Printing.PageOrientation.Portrait:
                    return PageOrientation.Portrait;
                case ApiCommon.Printing.PageOrientation.Landscape:
                    return PageOrientation.Landscape;
                // The message names the target side, so a failure here can be told apart from one
                // in the opposite conversion.
                default:
                    throw new NotSupportedException(String.Format("The page orientation {0} is not supported by fenterix.", apiPageOrientation));
            }
        }
    }
}
