namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Report element which is attached to a report as footer.
    /// </summary>
    public class ReportFooter : HeaderFooterBase
    {
    }
}
