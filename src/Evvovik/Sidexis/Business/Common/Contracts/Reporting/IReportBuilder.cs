using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Responsible for IReportBuilders that can create reports.
    /// </summary>
    /// <remarks>
    /// Use type arguments let client authors define context specific mechanisms to acquire differnet report builders.
    /// </remarks>
    public interface IReportBuilder
    {
        /// <summary>
        /// Builds a report from given and previously initialized settings.
        /// </summary>
        /// <param name="settings">Container for printing and report building information.</param>
        /// <param name="styleID">The style id to apply when building the report.</param>
        /// <param name="onReportCreated">The action to execute in order to process a report.</param>
        /// <param name="onReportCreationFailed">The action to execute when report processing has failed.</param>
        void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated,
            Action<Exception> onReportCreationFailed);
    }
}
