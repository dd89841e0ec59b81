using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Defines an API that is used by the print engine to generate documents and print them to PDF or reports.
    /// </summary>
    public interface IReportDocument : IDisposable
    {
        /// <summary>
        /// Gets or sets the layout format of the document.
        /// </summary>
        ReportLayoutFormats LayoutFormat { get; set; }

        /// <summary>
        /// Sets the object that will be used to bind commands and variables in the
        /// header footer part of the document.
        /// </summary>
        object HeaderFooterData { set; }

        /// <summary>
        /// Sets the data that will be used to generate the report.
        /// </summary>
        object DataContext { set; }

        /// <summary>
        /// Disables creation of header and footer.
        /// </summary>
        bool DisableHeaderFooter { set; }

        /// <summary>
        /// Gets the height of the paper that will be used to print this document.
        /// </summary>
        double ReferencePaperHeight { get; }
    }
}
