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

        DICOM,

        /// <summary>
        /// The single image report of a dental frame takes over the frame's data filter before it is printed.
        /// </summary>
        Dental
    }
}
