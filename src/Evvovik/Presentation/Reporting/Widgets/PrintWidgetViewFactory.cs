using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    ///     A view factory description for print widget.
    /// </summary>
    /// <typeparam name="TWidget">
    ///     The type of widget to print.
    /// </typeparam>
    public class PrintWidgetViewFactory<TWidget> : IWidgetViewFactory
    {
        /// <summary>
        /// Passed unchanged to every view model this factory creates.
        /// </summary>
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;
        private readonly IPrintActionLocator _printActionLocator;

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PrintWidgetViewFactory(IPrintActionLocator printActionLocator, CommandWidgetVisualizationInfo visualizationInfo)
        {
            _printActionLocator = printActionLocator;
            _visualizationInfo = visualizationInfo;
        }

        /// <summary>
        ///     Create a view.
        /// </summary>
        /// <param name="widgetModel">
        ///     The view context.
        /// </param>
        /// <typeparam name="TContext">
        ///     The type of view context.
        /// </typeparam>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The widget model is cast to a command widget model, so this factory only works for
            // widgets registered as command widgets; any other model throws an
            // InvalidCastException.
            return new PrintWidgetView
            {
                ViewModel = new PrintWidgetViewModel<TContext>(_printActionLocator, (ICommandWidgetModel<TContext>) widgetModel, _visualizationInfo)
            };
        }

        /// <summary>
        ///     Gets the type of widget that the factory can create.
        /// </summary>
        public Type WidgetCreationType
        {
            // Tells the widget framework that this factory creates views for TWidget, so one
            // generic factory covers both the image and the workspace print widgets.
            get { return typeof(TWidget); }
        }
    }
}
