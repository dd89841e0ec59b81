/*
 * Presents a printer selection widget model to the view: it turns the model's available printers
 * into sorted view models once at construction, and reads and writes the selected printer through
 * the model, matching by printer name. The properties-dialog command hands both execution and its
 * can-execute check to the model.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
	public class PrinterSelectionWidgetViewModel : ViewModelBase, IPrintSelectionWidgetViewModel
	{
		private readonly WidgetVisualizationInfo _visualizationInfo;
		private readonly IPrinterSelectionWidget _printerSelectionWidget;

		public PrinterSelectionWidgetViewModel(IPrinterSelectionWidget printerSelectionWidget, WidgetVisualizationInfo visualizationInfo)
		{
			_printerSelectionWidget = printerSelectionWidget;
			_visualizationInfo = visualizationInfo;
			_visualizationInfo.PresentationSize = WidgetPresentationSize.Small;
			// Because the second OrderBy replaces the first as the primary key and LINQ ordering
			// is stable, printers end up grouped by Type and sorted by DisplayName within each
			// Type.
			AvailablePrinters = _printerSelectionWidget.AvailablePrinters.Select(CreatePrinterViewModel).OrderBy(i => i.DisplayName).OrderBy(i => i.Model.Type).ToList();
			OpenPrinterPropertiesCommand = new FenterixUICommand(o => _printerSelectionWidget.OpenPrinterPropertyDialog(), o => _printerSelectionWidget.CanOpenPrinterPropertyDialog());
		}

		public IFenterixUICommand OpenPrinterPropertiesCommand { get; private set; }

		public IEnumerable<IPrinterViewModel> AvailablePrinters { get; private set; }
		public IPrinterViewModel SelectedPrinter
		{
			// Matched by Name, so the result is null when the model's selected printer has no
			// entry in the list built at construction.
			get { return AvailablePrinters.FirstOrDefault(i => i.Model.Name == _printerSelectionWidget.SelectedPrinter.GetValueOrDefault(p => p.Name)); }
			set
			{
				// Interface references compare by reference here, so reselecting the same view
				// model instance causes no write and no change notification.
				if (value == SelectedPrinter)
				{
					return;
				}
				_printerSelectionWidget.SelectedPrinter = value.Model;
				RaisePropertyChanged(() => SelectedPrinter);
			}
		}

		public bool IsEnabled
		{
			get { return _printerSelectionWidget.IsReadyForContext(_printerSelectionWidget.Context) && _printerSelectionWidget.IsModifiable; }
		}
		public WidgetCategoryViewModel Category
		{
			get { return _visualizationInfo.Category; }
		}
		public WidgetPresentationSize PresentationSize
		{
			get { return _visualizationInfo.PresentationSize; }
		}
		public string Id
		{
			get { return _printerSelectionWidget.Id; }
		}
		public string Group { get; private set; }

		public bool HighLightWhenDisabled { get; private set; }

		public IWidgetModel Model
		{
			get { return _printerSelectionWidget; }
		}

		private static IPrinterViewModel CreatePrinterViewModel(IPrinter printer)
		{
			return new PrinterViewModel(printer);
		}
	}
}
