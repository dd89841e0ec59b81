namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Describes the widget size depending on the view.
    /// </summary>
    public enum WidgetPresentationSize
    {
        /// <summary>
        /// Smallest presentation, without title.
        /// </summary>
        Compact,
        /// <summary>
        /// Compact with title; used by CreateWithTitle.
        /// </summary>
        CompactWithTitle,
        /// <summary>
        /// Full-size presentation.
        /// </summary>
        Fullsize,
        /// <summary>
        /// The sizes below go from the smallest button to the widest panel; toolbars order by them.
        /// </summary>
        Small,
        WideSmall,
        Medium,
        Big,
        MaxiWidget
    }
}
