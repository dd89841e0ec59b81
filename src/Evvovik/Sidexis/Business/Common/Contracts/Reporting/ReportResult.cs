using System.Windows.Documents;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// The result of a report creation: the paginated document to preview or print.
    /// </summary>
    public class ReportResult
    {
        public ReportResult(DocumentPaginator document)
        {
            Document = document;
        }

        public DocumentPaginator Document { get; private set; }
    }
}
