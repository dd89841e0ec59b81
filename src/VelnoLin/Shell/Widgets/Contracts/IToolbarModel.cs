using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for toolbar.
    /// </summary>
    public interface IToolbarModel
    {
        /// <summary>
        /// Widgets currently shown in the toolbar.
        /// </summary>
        IEnumerable<IWidgetModel> Widgets { get; }
        /// <summary>
        /// Gets or sets the callback called after a widget has modified the toolbar.
        /// Called only after user operations on toolbar.
        /// </summary>
        /// <value>
        /// The widget added callback.
        /// </value>
        Action<IEnumerable<IWidgetModel>> WidgetsModifiedCallback { get; set; }
        /// <summary>
        /// Name of the toolbar.
        /// </summary>
        string Name { get; set; }
        bool IsVisible { get; set; }
        /// <summary>
        /// forceInitialize makes the toolbar take the widgets even if already initialized.
        /// </summary>
        void Initialize(IEnumerable<IWidgetModel> widgets, bool forceInitialize);
    }
}
