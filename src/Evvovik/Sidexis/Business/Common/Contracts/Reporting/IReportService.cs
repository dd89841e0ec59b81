using VelnoLin.Tools.Callbacks;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Provides an interface to execute the report service.
    /// </summary>
    /// <remarks>
    /// This interface is specified as an in process interface and thus suitable for executions in the same application domain.
    /// </remarks>
    public interface IReportService
    {
        /// <summary>
        /// Creates a report out of the provided data and the given document ID.
        /// </summary>
        /// <remarks>
        /// This is an asynchroneous call the end of execution of this method doesn't mean that the report
        /// contents are currently available.
        /// The system will write its progess and contents in the shared folder.
        /// Client should check this after this method completes. 
        /// </remarks>
        /// <param name="reportData">Report data contanier that will be used to generate the report.</param>
        /// <param name="headerFooterData">The header and footer data.</param>
        /// <param name="reportTypeID">ID of the report type e.g. Report or Invoice.</param>
        /// <param name="styleID">ID of the style or theme you want to apply to the report.</param>
        /// <param name="layout">Specifics how the page should be layouted.</param>
        /// <param name="token">Result processing token.</param>
        void CreateReport(object reportData, object headerFooterData, object reportTypeID, object styleID, ReportLayout layout, ProcessingToken<ReportResult> token);
    }
}
