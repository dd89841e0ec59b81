namespace Evvovik.Galdedor.Presentation.Common.Reporting
{
    /// <summary>
    /// The only value, so every diagnostic report uses it.
    /// </summary>
    public enum DiagnosticType
    {
        /// <summary>
        /// Any diagnostic report type except standard diagnostic report
        /// </summary>
        Unspecified
    }
}
