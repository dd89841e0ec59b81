/*
 * Bundles what a print preview needs: the report builder, the paginated document shown, and two
 * callbacks taking the builder and build settings. One re-renders the report; the other creates a
 * printable document and hands it back through a paginator callback.
 */
using System;
using System.Windows.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    public class PreviewPrintWorkflowResult
    {
        public PreviewPrintWorkflowResult(
            IReportBuilder builder, 
            DocumentPaginator document,
            Action<IReportBuilder, ReportBuildSettings> reRenderRequest,
            Action<IReportBuilder, ReportBuildSettings, Action<DocumentPaginator>> createPrintableDocument)
        {
            Builder = builder;
            Document = document;
            ReRenderRequest = reRenderRequest;
            CreatePrintableDocument = createPrintableDocument;
        }

        public IReportBuilder Builder { get; private set; }

        public DocumentPaginator Document { get; private set; }

        /// <summary>
        /// Values are assigned once in the constructor, and private setters keep them fixed outside
        /// this class.
        /// </summary>
        public Action<IReportBuilder, ReportBuildSettings> ReRenderRequest { get; private set; }

        public Action<IReportBuilder, ReportBuildSettings, Action<DocumentPaginator>> CreatePrintableDocument { get; private set; }
    }
}
