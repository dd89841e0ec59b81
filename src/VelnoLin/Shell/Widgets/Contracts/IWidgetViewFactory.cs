using System;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for widget view factories.
    /// </summary>
    public interface IWidgetViewFactory
    {
        /// <summary>
        /// Widget type this factory creates views for.
        /// </summary>
        Type WidgetCreationType { get; }

        /// <summary>
        /// Creates IWidgetView based on the given dataModel.
        /// </summary>
        /// <param name="widgetModel">dataModel to create a IWidgetView</param>
        /// <returns></returns>
        IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel);
    }
}
