namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Factory interface to create WidgetVisualizationInfo.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public interface IWidgetVisualizationInfoFactory
    {
        /// <summary>
        /// Takes a predefined category; the overload takes a display name.
        /// </summary>
        WidgetVisualizationInfo Create(WidgetCategories widgetCategory, WidgetPresentationSize presentationSize);

        /// <summary>
        /// For categories given by display name instead of enum.
        /// </summary>
        WidgetVisualizationInfo Create(string categoryDisplayName, WidgetPresentationSize presentationSize);
    }
}
