namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Primary category data of a widget; display data lives in WidgetCategoryViewModel.
    /// </summary>
    public class WidgetCategoryModel
    {
        /// <summary>
        ///     Gets or sets the Type of the widget.
        /// </summary>
        /// <value>
        ///     The Type of the widget.
        /// </value>
        public WidgetCategories Type { get; set; }
    }
}
