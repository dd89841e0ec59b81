using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// The widget of the print preview that chooses paper size and page orientation.
    /// </summary>
    public interface IPrinterSettingsWidget : IWidgetModel<IPrintMediaModel>
    {
        bool IsModifiable { get; }

        IEnumerable<PaperSize> SupportedPaperSizes { get; }

        PaperSize SelectedPaperSize { get; set; }

        PageOrientation SelectedPageOrientation { get; set; }

        /// <summary>
        /// Set by the view model; the widget calls it when the printer has changed.
        /// </summary>
        Action UpdateWidget { get; set; }
    }
}
