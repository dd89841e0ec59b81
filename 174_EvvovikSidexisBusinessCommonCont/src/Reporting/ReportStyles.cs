namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// IDs of standard styles.
    /// </summary>
    public enum ReportStyles
    {
        /// <summary>
        /// Default is 0 and is the default value.
        /// </summary>
        Default,

        DICOM
    }
}
