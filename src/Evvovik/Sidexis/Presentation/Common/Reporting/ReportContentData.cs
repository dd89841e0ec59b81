using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// The data context of a report's content: the report data and, once the page size is known, the
    /// layout that the content is laid out in.
    /// </summary>
    public class ReportContentData
    {
        public object Context { get; set; }

        public ReportLayoutInfoData LayoutInfo { get; set; }
    }

    /// <summary>
    /// The orientation of the page actually used and the font size scaled for it.
    /// </summary>
    public class ReportLayoutInfoData
    {
        public ReportLayoutFormats ActualLayoutFormat { get; set; }

        public double FontSize { get; set; }
    }
}
