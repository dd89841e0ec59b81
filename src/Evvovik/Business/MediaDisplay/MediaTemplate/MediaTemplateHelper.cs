/*
 * Computes where one item sits in a single row of equal-width slots inside an area, with margins
 * given as fractions of the slot width and of the total height.
 */
#pragma warning disable 1591

using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Windows;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    public static class MediaTemplateHelper
    {
        public static readonly IEnumerable<AnatomicRegionName> NonNumericAnatomicRegions;

        public static Rect GetItemPosition(double totalHeight, double totalWidth, int itemCount, int itemPos,
                                            double marginHorisonatal, double marginVertical)
        {
            double single_width = totalWidth / itemCount;
            double single_width_with_margin_horisonatal = single_width - (single_width * marginHorisonatal * 2);
            double single_height_with_margin_vertical = totalHeight - (totalHeight * marginVertical * 2);
            // Example: width 300, 3 items, position 1 and margin 0.1 give slot 100, x 110 and
            // width 80; height 200 with margin 0.05 gives y 10 and height 180.
            double x = single_width * itemPos + (marginHorisonatal * single_width);
            double y = marginVertical * totalHeight;

            return new Rect(x, y, single_width_with_margin_horisonatal, single_height_with_margin_vertical);
        }
    }
}
#pragma warning restore 1591
