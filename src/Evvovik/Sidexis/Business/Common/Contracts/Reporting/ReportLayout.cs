using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// How the pages of a report are laid out: their orientation, size and whether header and footer
    /// are printed.
    /// </summary>
    public class ReportLayout
    {
        public ReportLayout(ReportLayoutFormats pageOrientation, Size pageSize, bool disableHeaderFooter)
        {
            PageOrientation = pageOrientation;
            PageSize = pageSize;
            DisableHeaderFooter = disableHeaderFooter;
        }

        public ReportLayoutFormats PageOrientation { get; private set; }

        public Size PageSize { get; private set; }

        public bool DisableHeaderFooter { get; private set; }
    }
}
