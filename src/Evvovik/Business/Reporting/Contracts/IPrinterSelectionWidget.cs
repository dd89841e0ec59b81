using System.Collections.Generic;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// The widget of the print preview that chooses the printer and opens its properties.
    /// </summary>
    public interface IPrinterSelectionWidget : IWidgetModel<IPrintMediaModel>
    {
        IEnumerable<IPrinter> AvailablePrinters { get; }

        IPrinter SelectedPrinter { get; set; }

        bool IsModifiable { get; }

        bool CanOpenPrinterPropertyDialog();

        void OpenPrinterPropertyDialog();
    }
}
