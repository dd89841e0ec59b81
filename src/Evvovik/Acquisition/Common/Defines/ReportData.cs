namespace Evvovik.Acquisition.Common.Defines
{
    using System;

    /// <summary>
    /// Pdf report data object
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// Gets or sets the report id
        /// </summary>
        public Guid ReportId { get; set; }
    }
}
