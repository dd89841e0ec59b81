using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Container for printing and report building information, filled by the caller and handed to
    /// <see cref="IReportBuilder.BuildReport"/>. A builder may write the layout format it chose back
    /// into <see cref="LayoutFormat"/>.
    /// </summary>
    public class ReportBuildSettings
    {
        public bool AnonymizePatient { get; set; }

        /// <summary>
        /// The resolution that images are rendered at, in dots per inch.
        /// </summary>
        public double TargetDPI { get; set; }

        /// <summary>
        /// The page size, in device independent units.
        /// </summary>
        public Size TargetSize { get; set; }

        public ReportLayoutFormats LayoutFormat { get; set; }

        public ScalingMode ScalingMode { get; set; }

        public bool ShowFindings { get; set; }

        public bool ShowOverlays { get; set; }

        /// <summary>
        /// Shows the scale annotations of the images even where they are hidden.
        /// </summary>
        public bool EnsureScales { get; set; }

        /// <summary>
        /// The report's and each image's title, expanded by the report info provider for the image's frame (its
        /// variables in angle brackets); the frame's title unless the caller sets another.
        /// </summary>
        public string ReportTitleFormat { get; set; } = "<TITLE>";

        public string ImageTitleFormat { get; set; } = "<TITLE>";

        /// <summary>
        /// The region of a workspace to print; null for the bounding box of all its frames.
        /// </summary>
        public Rect? ROI { get; set; }

        /// <summary>
        /// Centers the images on their place of the page.
        /// </summary>
        public bool Center { get; set; }

        public bool DisableHeaderFooter { get; set; }
    }
}
