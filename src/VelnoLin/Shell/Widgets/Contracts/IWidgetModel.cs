using System;
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Supports the exchange with the workspace.
    /// </summary>
    public interface IWidgetModel
    {
        /// <summary>
        /// Widget Id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets or sets the category of a Widget.
        /// </summary>
        WidgetCategoryModel Category { get; }

        /// <summary>
        /// Gets or sets the accepted context types; should equals with registered contexttypes.
        /// </summary>
        /// <value>The acceptable context types.</value>
        IEnumerable<Type> AcceptableContextTypes { get; }

        /// <summary>
        /// Method to reset the model.
        /// </summary>
        void Reset();
    }
}
