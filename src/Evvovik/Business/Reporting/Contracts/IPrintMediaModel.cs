using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// The print preview of a medium or workspace: the printer, paper and orientation chosen, the
    /// document rendered for them, and the steps from start to print.
    /// </summary>
    public interface IPrintMediaModel : INotifyPropertyChanged, IInteractionContextTarget<PrintPreviewAction>
    {
        IEnumerable<IPrinter> AvailablePrinters { get; }

        IPrinter SelectedPrinter { get; set; }

        IEnumerable<PaperSize> AvailablePaperSizes { get; }

        PaperSize SelectedPaperSize { get; set; }

        PageOrientation SelectedPageOrientation { get; set; }

        bool IsPatientInfoAnonymized { get; set; }

        /// <summary>
        /// The document of the preview; it changes whenever a setting above changes.
        /// </summary>
        FixedDocumentSequence PrintDocument { get; }

        bool CanRenderPrintDocument();

        /// <summary>
        /// Prints the document with the settings chosen.
        /// </summary>
        void RenderPrintDocument();

        void OpenPrinterProperties();

        /// <summary>
        /// Builds the preview of the print object; the finish action runs when the preview ends.
        /// </summary>
        void Start(object printObject, Action finishAction);

        void Finish();

        void CleanupState();
    }
}
