using System;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
    /// <summary>
    ///     A view factory that creates instances of <see cref="PrinterSettingsWidgetView" />.
    /// </summary>
    public class PrinterSettingsWidgetViewFactory : IWidgetViewFactory
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="visualizationInfo">
        ///     The visualization info.
        /// </param>
        public PrinterSettingsWidgetViewFactory(WidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        #region IWidgetViewFactory Members

        /// <summary>
        ///     Gets the type of widget that the factory can create.
        /// </summary>
        public Type WidgetCreationType
        {
            // Ties this factory to PrinterSettingsWidget when the widget framework picks a factory
            // for a widget.
            get { return typeof(PrinterSettingsWidget); }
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
        /// <returns>
        ///     The view.
        /// </returns>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // The widget model must implement IPrinterSettingsWidget, or the cast throws; the same
            // visualization info is shared by every view created.
            return new PrinterSettingsWidgetView
            {
                ViewModel = new PrinterSettingsWidgetViewModel((IPrinterSettingsWidget) widgetModel, _visualizationInfo)
            };
        }

        #endregion
    }
}
