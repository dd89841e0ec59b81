/*
 * Maps the printer's page orientation onto the API enum. Only Portrait and Landscape are
 * translated; any other value throws NotSupportedException, so callers must not pass values beyond
 * those two.
 */
using System;
using ApiCommon = Evvovik.Api.Common.V2;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;

namespace Evvovik.Api.Common.V2.Internal.Printing
{
    internal static class SidicomPrinterPageOrientationExtensions
    {
        public static ApiCommon.Printing.PageOrientation ToApiPageOrientation(this SidicomPrinterPageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case SidicomPrinterPageOrientation.Portrait:
                    return ApiCommon.Printing.PageOrientation.Portrait;
                case SidicomPrinterPageOrientation.Landscape:
                    return ApiCommon.Printing.PageOrientation.Landscape;
                default:
                    throw new NotSupportedException(String.Format("The page orientation {0} is not supported.", pageOrientation));
            }
        }
    }
}
