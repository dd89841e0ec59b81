using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// Orders the widget views with the order rule, groups them with the category rule and makes
    /// one toolbar item of each group.
    /// </summary>
    public class WidgetToolbarItemOrderArbiter : IWidgetToolbarItemOrderArbiter
    {
        private readonly IWidgetOrderRule _widgetOrderRule;
        private readonly IWidgetCategoryGroupRule _widgetCategoryGroupRule;

        public WidgetToolbarItemOrderArbiter(IWidgetOrderRule widgetOrderRule, IWidgetCategoryGroupRule widgetCategoryGroupRule)
        {
            _widgetOrderRule = widgetOrderRule;
            _widgetCategoryGroupRule = widgetCategoryGroupRule;
        }

        public IEnumerable<IWidgetToolbarItemViewModel> OrderWidgets(IEnumerable<IWidgetView> widgetViews)
        {
            return _widgetCategoryGroupRule
                .GroupWidgets(_widgetOrderRule.OrderWidgets(widgetViews))
                .Select(group => new WidgetToolbarItemViewModel(group.First().ViewModel.Category, group))
                .ToList();
        }
    }
}
