/*
 * Shrinks header and footer sizes for pages smaller than a reference paper height. The reference
 * height is read through a delegate on every call, so it reflects the current value.
 */
using System;
using System.Windows;
using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public  class ReportScaling
    {
        private Func<double> _referencePaperHeight;

        public ReportScaling(Func<double> referencePaperHeight)
        {
            _referencePaperHeight = referencePaperHeight;
        }

        /// <summary>
        /// Divides the page's longer side by the reference height and caps the result at 1, so
        /// sizes are never enlarged and orientation does not matter. For example, a 600 by 800 page
        /// against 1123.2 gives about 0.712, while a page longer than the reference gives 1.
        /// </summary>
        public double GetScale(Size pageSize)
        {
            return Math.Min(Math.Max(pageSize.Height, pageSize.Width)/_referencePaperHeight(), 1.0);
        }

        public HeaderFooterSettings Scale(HeaderFooterBase model, Size pageSize)
        {
            double scale = GetScale(pageSize);
            return new HeaderFooterSettings
            {
                Height = model.Height*scale,
                FontSize = model.FontSize*scale,
                HeadlineFontSize = model.HeadlineFontSize*scale,
                FontSizeSiteInfoRow0 = model.FontSizeSiteInfoRow0*scale,
                FontSizeSiteInfoRow1 = model.FontSizeSiteInfoRow1*scale,
                FontSizeSiteInfoRow2 = model.FontSizeSiteInfoRow2*scale,
                FontSizeSiteInfoRow3 = model.FontSizeSiteInfoRow3*scale
            };
        }
    }
}
