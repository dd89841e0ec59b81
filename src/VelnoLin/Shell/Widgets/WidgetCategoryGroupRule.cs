namespace VelnoLin.Shell.Widgets
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;

    /// <summary>
    /// Groups widget views by the display name of their category. The groups come in the order of
    /// their first view and keep the order of the views inside them.
    /// </summary>
    public class WidgetCategoryGroupRule : IWidgetCategoryGroupRule
    {
        /// <summary/>
        public IEnumerable<IGrouping<string, IWidgetView>> GroupWidgets(IEnumerable<IWidgetView> widgetViews)
        {
            return widgetViews.GroupBy(view => view.ViewModel.Category?.DisplayName ?? string.Empty).ToList();
        }
    }
}
