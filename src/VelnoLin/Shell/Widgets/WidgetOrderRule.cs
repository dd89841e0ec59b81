namespace VelnoLin.Shell.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;

    /// <summary>
    /// The default widget order: smaller presentation sizes first, then by widget id.
    /// </summary>
    public class WidgetOrderRule : IWidgetOrderRule
    {
        /// <summary/>
        public IOrderedEnumerable<IWidgetView> OrderWidgets(IEnumerable<IWidgetView> widgets)
        {
            return widgets
                .OrderBy(view => view.ViewModel.PresentationSize)
                .ThenBy(view => view.ViewModel.Id, StringComparer.Ordinal);
        }
    }
}
