/*
 * Rule that sorts widget views into groups, each group keyed by a string, for arranging them.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for arranging widgetViews.
    /// </summary>
    public interface IWidgetCategoryGroupRule
    {
        IEnumerable<IGrouping<string, IWidgetView>> GroupWidgets(IEnumerable<IWidgetView> widgetViews);
    }
}
