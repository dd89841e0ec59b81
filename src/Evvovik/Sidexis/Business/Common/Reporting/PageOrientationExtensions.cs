using System.Collections.Generic;
using VelnoLin.Presentation.Printing.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Unmapped orientations fall back to Auto rather than throwing.
    /// </summary>
    public static class PageOrientationExtensions
    {
        /// <summary>
        /// This dictionary maps the public <see cref="PageOrientation"/> enum values to the respective 
        /// concrete format flags.
        /// </summary>
        private static IDictionary<PageOrientation, ReportLayoutFormats> _configuration =
            new Dictionary<PageOrientation, ReportLayoutFormats>()
                {
                    {PageOrientation.Auto, ReportLayoutFormats.Auto},
                    {PageOrientation.Portrait, ReportLayoutFormats.Portrait},
                    {PageOrientation.Landscape, ReportLayoutFormats.Landscape},
                };

        /// <summary>
        /// Converts the <see cref="PageOrientation"/> enum value to the concrete format flags.
        /// </summary>
        /// <param name="pageOrientation">The page orientation.</param>
        /// <returns></returns>
        public static ReportLayoutFormats ToReportLayoutFormat(this PageOrientation pageOrientation)
        {
            // Any PageOrientation value missing from the table, including cast integers, maps to
            // Auto.
            if (!_configuration.ContainsKey(pageOrientation))
            {
                return ReportLayoutFormats.Auto;
            }
            return _configuration[pageOrientation];
        }
    }
}
