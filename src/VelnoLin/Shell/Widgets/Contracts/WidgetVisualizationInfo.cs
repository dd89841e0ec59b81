/*
 * Base visualization data for a widget: its category view model and its presentation size.
 */
namespace VelnoLin.Shell.Widgets.Contracts
{
    public class WidgetVisualizationInfo
    {
        #region Public Properties

        public WidgetCategoryViewModel Category { get; set; }

        public WidgetPresentationSize PresentationSize { get; set; }

        #endregion
    }
}
