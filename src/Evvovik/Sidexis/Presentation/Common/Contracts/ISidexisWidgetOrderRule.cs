using System;
using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// The Sidexis widget order: orders the widget views by the hints it holds, and lets plug-in
    /// widgets place themselves next to the widgets already known.
    /// </summary>
    public interface ISidexisWidgetOrderRule : IWidgetOrderRule
    {
        /// <summary>
        /// The known widget ids with their order hints.
        /// </summary>
        IEnumerable<Tuple<string, int>> GetOrderHints();

        /// <summary>
        /// Stores a hint for the widget id and returns the hint actually stored.
        /// </summary>
        int AddOrderHint(string id, int orderHint);
    }
}
