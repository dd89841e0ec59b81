using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// The ordering statement carrier.
    /// </summary>
    public interface IWidgetToolbarItemOrderArbiter
    {
        /// <summary>
        /// Turns widget views into ordered toolbar item view models.
        /// </summary>
        IEnumerable<IWidgetToolbarItemViewModel> OrderWidgets(IEnumerable<IWidgetView> widgetViews);
    }
}
