/*
 * Implements the command widget visualization info factory contract by ignoring every argument:
 * each of the four overloads, whether keyed by a category enum or a category display name and with
 * or without a title, returns a newly constructed CommandWidgetVisualizationInfo holding only its
 * default constructor state.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;

namespace WELVEZA.Dummies
{
    public class CommandWidgetVisualizationInfoFactoryDummy : ICommandWidgetVisualizationInfoFactory
    {
        /// <summary>
        /// Each call builds a new object, so two calls never return the same instance and callers
        /// that compare or cache results by reference see distinct objects.
        /// </summary>
        public CommandWidgetVisualizationInfo CreateWithTitle(WidgetCategories widgetCategory, string widgetTitle, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return new CommandWidgetVisualizationInfo();
        }

        public CommandWidgetVisualizationInfo CreateWithTitle(string categoryDisplayName, string widgetTitle, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return new CommandWidgetVisualizationInfo();
        }

        public CommandWidgetVisualizationInfo Create(WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return new CommandWidgetVisualizationInfo();
        }

        public CommandWidgetVisualizationInfo Create(string categoryDisplayName, string icon, string iconBrushResourceName, string toolTipEnabled, string toolTipDisabled, string group)
        {
            return new CommandWidgetVisualizationInfo();
        }
    }
}
