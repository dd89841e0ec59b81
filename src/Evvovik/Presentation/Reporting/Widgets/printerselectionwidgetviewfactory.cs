/*
 * Builds printer selection views, pairing each with a new view model over the given widget model
 * and the visualization info stored at construction.
 */
using System;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting;

namespace Evvovik.Presentation.Reporting.Widgets
{
	public class PrinterSelectionWidgetViewFactory : IWidgetViewFactory
	{
		private readonly WidgetVisualizationInfo _visualizationInfo;
		public PrinterSelectionWidgetViewFactory(WidgetVisualizationInfo visualizationInfo)
		{
			_visualizationInfo = visualizationInfo;
		}
		public Type WidgetCreationType
		{
			get { return typeof(PrinterSelectionWidget); }
		}
		public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
		{
			// The model is cast to IPrinterSelectionWidget, so any other widget model type throws
			// InvalidCastException.
			return new PrinterSelectionWidgetView
				{
					ViewModel = new PrinterSelectionWidgetViewModel((Business.Reporting.Contracts.IPrinterSelectionWidget)widgetModel, _visualizationInfo)
				};
		}
	}
}
