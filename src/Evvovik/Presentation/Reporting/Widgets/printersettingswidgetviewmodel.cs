/*
 * Presents a printer settings widget model: paper size and page orientation selections are read
 * from and written to the model, while the supported paper sizes are kept as sorted view models.
 * The constructor registers a callback on the model so the model can ask for a refresh when the
 * printer changes; the refresh rebuilds the paper list when needed and re-announces all three
 * bound values.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
	public class PrinterSettingsWidgetViewModel : ViewModelBase, IPrinterSettingsWidgetViewModel
	{
		private readonly IPrinterSettingsWidget _printerSettingsWidget;
		private readonly WidgetVisualizationInfo _visualizationInfo;

		public PrinterSettingsWidgetViewModel(IPrinterSettingsWidget printerSettingsWidget, WidgetVisualizationInfo visualizationInfo)
		{
			_visualizationInfo = visualizationInfo;
			_printerSettingsWidget = printerSettingsWidget;
			_visualizationInfo.PresentationSize = WidgetPresentationSize.Small;
			_printerSettingsWidget.UpdateWidget = UpdateIfPrinterChanged;
			InitializeSupportedPaperSizes();
		}
		public IEnumerable<IPaperSizeViewModel> SupportedPaperSizes { get; private set; }
		public IPaperSizeViewModel SelectedPaperSize
		{
			// Resolved on each read by Equals against the model's paper size, so it returns null
			// when the current list lacks that size.
			get { return SupportedPaperSizes.FirstOrDefault(i => i.Model.Equals(_printerSettingsWidget.SelectedPaperSize)); }
			set
			{
				if (SelectedPaperSize == value)
				{
					return;
				}
				_printerSettingsWidget.SelectedPaperSize = value.Model;
				RaisePropertyChanged(() => SelectedPaperSize);
			}
		}
		public IEnumerable<PageOrientation> AvailablePageOrientations
		{
			// Builds a new list of every PageOrientation value on each read.
			get { return System.Enum.GetValues(typeof(PageOrientation)).OfType<PageOrientation>().ToList(); }
		}
		public PageOrientation SelectedPageOrientation
		{
			get { return _printerSettingsWidget.SelectedPageOrientation; }
			set
			{
				if (SelectedPageOrientation == value)
				{
					return;
				}
				_printerSettingsWidget.SelectedPageOrientation = value;
				RaisePropertyChanged(() => SelectedPageOrientation);
			}
		}
		public IWidgetModel Model
		{
			get { return _printerSettingsWidget; }
		}
		public bool IsEnabled
		{
			get { return _printerSettingsWidget.IsReadyForContext(_printerSettingsWidget.Context) && _printerSettingsWidget.IsModifiable; }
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
			get { return _printerSettingsWidget.Id; }
		}
		public string Group { get; private set; }

		public bool HighLightWhenDisabled { get; private set; }

		private static IPaperSizeViewModel CreatePaperSize(PaperSize paperSize)
		{
			return new PaperSizeViewModel(paperSize);
		}
		private void InitializeSupportedPaperSizes()
		{
			if (IsSupportedPaperSizesUpdateRequired())
			{
				SupportedPaperSizes = _printerSettingsWidget.SupportedPaperSizes.Select(CreatePaperSize).OrderBy(i => i.DisplayName).ToList();
			}
		}
		private bool IsSupportedPaperSizesUpdateRequired()
		{
			// A rebuild happens when no list exists yet or any size from the model is missing;
			// sizes the model merely dropped do not trigger it, so current {A4, Letter} with new
			// {A4} keeps the old list, while new {A4, A3} rebuilds.
			return SupportedPaperSizes.IsNullOrEmpty() || !_printerSettingsWidget.SupportedPaperSizes.All(i => SupportedPaperSizes.Any(x => x.Model.Equals(i)));
		}

		private void UpdateIfPrinterChanged()
		{
			InitializeSupportedPaperSizes();
			// Raised after the list refresh so the selection getter resolves against the updated
			// list.
			RaisePropertyChanged(() => SelectedPaperSize);
			RaisePropertyChanged(() => SupportedPaperSizes);
			RaisePropertyChanged(() => SelectedPageOrientation);
		}
	}
}
