/*
 * Builds CommandWidgetVisualizationInfo objects from display settings. The public overloads vary
 * on two axes. Overloads taking a WidgetCategories value pass an empty category display name,
 * while those taking a display name use WidgetCategories.Custom. CreateWithTitle yields a Medium
 * widget named by the given title, and Create yields a Small widget with an empty name. All four
 * funnel into one private Create, which also builds the category view model through the injected
 * factory.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    public class CommandWidgetVisualizationInfoFactory : ICommandWidgetVisualizationInfoFactory
    {
        private IWidgetCategoryViewModelFactory _widgetCategoryViewModelFactory;

        public CommandWidgetVisualizationInfoFactory(IWidgetCategoryViewModelFactory widgetCategoryViewModelFactory)
        {
            _widgetCategoryViewModelFactory = widgetCategoryViewModelFactory;
        }

        /// <summary>
        /// Titled widget in a predefined category: size Medium, empty category display name.
        /// </summary>
        public CommandWidgetVisualizationInfo CreateWithTitle(WidgetCategories widgetCategory, string widgetTitle, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return Create(string.Empty, widgetCategory, WidgetPresentationSize.Medium, widgetTitle, icon, iconBrushResourceName, toolTipEnabled, toolTipDisabled, group);
        }

        /// <summary>
        /// Titled widget in a custom category labelled by categoryDisplayName.
        /// </summary>
        public CommandWidgetVisualizationInfo CreateWithTitle(string categoryDisplayName, string widgetTitle, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return Create(categoryDisplayName, WidgetCategories.Custom, WidgetPresentationSize.Medium, widgetTitle, icon, iconBrushResourceName, toolTipEnabled, toolTipDisabled, group);
        }

        public CommandWidgetVisualizationInfo Create(WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return Create(string.Empty, widgetCategory, WidgetPresentationSize.Small, string.Empty, icon, iconBrushResourceName, toolTipEnabled, toolTipDisabled, group);
        }

        public CommandWidgetVisualizationInfo Create(string categoryDisplayName, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return Create(categoryDisplayName, WidgetCategories.Custom, WidgetPresentationSize.Small, string.Empty, icon, iconBrushResourceName, toolTipEnabled, toolTipDisabled, group);
        }

        private CommandWidgetVisualizationInfo Create(string categoryDisplayName, WidgetCategories widgetCategory, WidgetPresentationSize widgetSize, string userDefinedCommandName, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            // Name holds the title or an empty string. If this info is handed to
            // ButtonWidgetViewFactory, its Create overwrites Name with the model's short type
            // name.
            return new CommandWidgetVisualizationInfo
            {
                Category = _widgetCategoryViewModelFactory.Create(widgetCategory, categoryDisplayName),
                Icon = icon,
                IconBrushResourceName = iconBrushResourceName,
                Name = userDefinedCommandName,
                PresentationSize = widgetSize,
                ToolTipDisabled = toolTipDisabled,
                ToolTipEnabled = toolTipEnabled,
                Group = group
            };
        }
    }
}
