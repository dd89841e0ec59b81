namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// IDs of available report types
    /// </summary>
    public enum ReportTypes
    {
        /// <summary>
        /// Used as a report type id in CreateReport and GetTemplate.
        /// </summary>
        SingleImage,

        MultiImage
    }
}
