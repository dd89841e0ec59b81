using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// The page chosen leaves no room for the report's content beside its margins, header and footer;
    /// the user is asked to choose another paper size or layout.
    /// </summary>
    public class ReportPageTooSmallException : Exception
    {
        public ReportPageTooSmallException() : base("The page is too small for the report's header, footer and margins.") { }
    }
}
