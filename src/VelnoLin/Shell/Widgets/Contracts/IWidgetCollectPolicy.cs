using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Can be overwritten in external DLLS to modify the pushing of the ViewModels.
    /// </summary>
    public interface IWidgetCollectPolicy
    {
        /// <summary>
        /// Called by the WidgetCatalog to notify that a IWidgetViewModel need an update.
        /// If this is not null the callback has to be called if IWidgetViewModel needs an update.
        /// </summary>
        Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }
    }
}
