namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// IDs of possible print layout formats
    /// </summary>
    public enum ReportLayoutFormats
    {
        /// <summary>
        /// Auto is 0 and is the default value.
        /// </summary>
        Auto,
        Portrait,
        Landscape
    }
}
