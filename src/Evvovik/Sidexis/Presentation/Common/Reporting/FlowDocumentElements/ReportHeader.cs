namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Report element which is attached to a report as header.
    /// </summary>
    public class ReportHeader : HeaderFooterBase
    {
    }
}
