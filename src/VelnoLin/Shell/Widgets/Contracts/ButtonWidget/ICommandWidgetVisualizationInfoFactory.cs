namespace VelnoLin.Shell.Widgets.Contracts.ButtonWidget
{
    /// <summary>
    /// Factory to create command widget visualization information.
    /// </summary>
    public interface ICommandWidgetVisualizationInfoFactory
    {
        /// <summary>
        /// Create a CommandWidgetVisualizationInfo with the CompactWithTitle presentation size and with cutted widget title 
        /// </summary>
        CommandWidgetVisualizationInfo CreateWithTitle(
            WidgetCategories widgetCategory,
            string widgetTitle,
            string icon,
            string iconBrushResourceName,
            string toolTipEnabled,
            string toolTipDisabled,
            string group);

        /// <summary>
        /// Create a CommandWidgetVisualizationInfo with the CompactWithTitle presentation size and with cutted widget title
        /// </summary>
        CommandWidgetVisualizationInfo CreateWithTitle(
            string categoryDisplayName,
            string widgetTitle,
            string icon,
            string iconBrushResourceName,
            string toolTipEnabled,
            string toolTipDisabled,
            string group);

        /// <summary>
        /// Creates info without a widget title; the category is given by enum.
        /// </summary>
        CommandWidgetVisualizationInfo Create(
            WidgetCategories widgetCategory,
            string icon,
            string iconBrushResourceName,
            string toolTipEnabled,
            string toolTipDisabled,
            string group);

        /// <summary>
        /// As above, but the category is given by display name.
        /// </summary>
        CommandWidgetVisualizationInfo Create(
            string categoryDisplayName,
            string icon,
            string iconBrushResourceName,
            string toolTipEnabled,
            string toolTipDisabled,
            string group);
    }
}
