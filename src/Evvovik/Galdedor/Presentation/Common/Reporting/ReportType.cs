namespace Evvovik.Galdedor.Presentation.Common.Reporting
{
    public enum ReportType
    {
        /// <summary>
        /// Any Report type except single image, multiple images report types
        /// </summary>
        Unspecified,

        /// <summary>
        /// Used for reports that show exactly one image.
        /// </summary>
        SingleImageReport
    }
}
