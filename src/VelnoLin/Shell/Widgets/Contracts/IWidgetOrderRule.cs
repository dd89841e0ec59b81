using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for ordering widgetViews.
    /// </summary>
    public interface IWidgetOrderRule
    {
        /// <summary>
        /// Returns an ordered sequence so callers can add ThenBy criteria.
        /// </summary>
        IOrderedEnumerable<IWidgetView> OrderWidgets(IEnumerable<IWidgetView> widgets);
    }
}
