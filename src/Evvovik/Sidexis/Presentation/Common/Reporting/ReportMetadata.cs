/*
 * Describes a report through three dependency properties, so XAML can set or bind them: a version,
 * a report type and a diagnostic type. Both type properties default to Unspecified.
 */
using System.Windows;
using Evvovik.Galdedor.Presentation.Common.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    /// <summary>
    /// Metadata for a report
    /// </summary>
    public class ReportMetadata : DependencyObject
    {
        /// <summary>
        /// Version is registered with a null default and nothing here assigns it, so code that
        /// reads it must handle null.
        /// </summary>
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register(
            "Version",
            typeof(ReportVersion),
            typeof(ReportMetadata),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ReportTypeProperty = DependencyProperty.Register(
            "ReportType",
            typeof(ReportType),
            typeof(ReportMetadata),
            new UIPropertyMetadata(ReportType.Unspecified));

        public static readonly DependencyProperty DiagnosticTypeProperty = DependencyProperty.Register(
            "DiagnosticType",
            typeof(DiagnosticType),
            typeof(ReportMetadata),
            new UIPropertyMetadata(DiagnosticType.Unspecified));

        public ReportType ReportType
        {
            get { return (ReportType) GetValue(ReportTypeProperty); }
            set { SetValue(ReportTypeProperty, value); }
        }

        public ReportVersion Version
        {
            get { return (ReportVersion) GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        public DiagnosticType DiagnosticType
        {
            get { return (DiagnosticType) GetValue(DiagnosticTypeProperty); }
            set { SetValue(DiagnosticTypeProperty, value); }
        }
    }
}
