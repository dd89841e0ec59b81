using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Callbacks;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// Service to create reports.
    /// </summary>
    public sealed class ReportService : IReportService
    {
        private readonly IReportTemplateProvider _templateProvider;
        /// <summary>
        /// Paginators are cached per pair of report type and style. Weak references let an unused
        /// paginator be collected, and a dead entry is removed and rebuilt on the next request.
        /// </summary>
        private Dictionary<Tuple<object, object>, FenterixWeakReference<ReportPaginator>> _cachedPaginators = new Dictionary<Tuple<object, object>, FenterixWeakReference<ReportPaginator>>();

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReportService(IReportTemplateProvider templateProvider)
        {
            _templateProvider = templateProvider;
        }

        #endregion

        #region IReportService Implementation

        /// <summary>
        /// Creates a report from a specified template and header/footer information.
        /// </summary>
        /// <param name="reportData">Domain data of the report, i.e. patient data.</param>
        /// <param name="headerFooterData">Presentation data of the report header and footer.</param>
        /// <param name="reportTypeID">Id of the report type or <c>null</c>.</param>
        /// <param name="styleID">Id of the report style or <c>null</c>.</param>
        /// <param name="layout">Specifies the layout of the report.</param>
        /// <param name="token"></param>
        public void CreateReport(object reportData, object headerFooterData, object reportTypeID, object styleID, ReportLayout layout, ProcessingToken<ReportResult> token)
        {
            // Tuple equality compares its items with Equals, so equal ids from separate calls hit
            // the same entry. Null ids are valid key items.
            var templateReference = Tuple.Create(reportTypeID, styleID);

            FenterixWeakReference<ReportPaginator> paginatorReference;
            ReportPaginator paginator = null;
            // Try to get paginator from cache
            if (_cachedPaginators.TryGetValue(templateReference, out paginatorReference))
            {
                // Get target
                paginator = paginatorReference.Target;
                if (paginator == null)
                {
                    _cachedPaginators.Remove(templateReference);
                }
            }

            if (paginator == null)
            {
                // Create new paginator and cache it
                ReportDocument document = _templateProvider.GetTemplate(templateReference.Item1, templateReference.Item2) as ReportDocument;
                // The lambda reads ReferencePaperHeight each time it is called, so later changes
                // to the document's value are picked up.
                paginator = new ReportPaginator(document, new ReportScaling(() => document.ReferencePaperHeight));
                _cachedPaginators.Add(templateReference, new FenterixWeakReference<ReportPaginator>(paginator));
            }

            var reportDocument = paginator.Source as ReportDocument;
            reportDocument.LayoutFormat = layout.PageOrientation;
            reportDocument.HeaderFooterData = headerFooterData;
            reportDocument.DataContext = reportData;
            reportDocument.DisableHeaderFooter = layout.DisableHeaderFooter;
            // This can throw ReportPageTooSmallException, and then the token is never called. The
            // check uses the DisableHeaderFooter value of this request, assigned above.
            paginator.PageSize = layout.PageSize;
            // Callers with the same key share this paginator and document, so a later call changes
            // what an earlier result renders.
            token.OnSuccess(new ReportResult(paginator));
        }

        #endregion
    }
}
