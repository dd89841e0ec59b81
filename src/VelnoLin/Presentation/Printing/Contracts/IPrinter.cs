using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Used to specify how a printer wants a print document to be prepared for printing.
    /// </summary>
    public interface IPrinter
    {
        /// <summary>
        /// Gets the unique name of the printer driver.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a <see cref="Point"/> instance containing the X and Y resolution of the printer.
        /// </summary>
        Point PageResolution { get; }

        /// <summary>
        /// Gets or sets the size of the printing area of the page.
        /// </summary>
        PaperSize PageSize { get; set; }

        /// <summary>
        /// Gets the <see cref="PaperSize"/> instances that the printer supports.
        /// </summary>
        IEnumerable<PaperSize> SupportedPaperSizes { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the printed document will use portrait or landscape page orientation.
        /// </summary>
        PageOrientation PageOrientation { get; set; }

        /// <summary>
        /// Gets the printer's default page orientation; may be auto.
        /// </summary>
        PageOrientation NativePageOrientation { get; }

        /// <summary>
        /// Sets the orientation of the printer's current print ticket for the next print and finalizes the ticket with it;
        /// false, with the current ticket unchanged, when it already has that orientation. The previous one comes back for
        /// restoring it.
        /// </summary>
        bool TrySetPageOrientationOnCurrentPrintTicket(PageOrientation pageOrientation, out PageOrientation? previousPageOrientation);

        /// <summary>
        /// Gets the printer type.
        /// </summary>
        PrinterType Type { get; }

        /// <summary>
        /// Gets a value indicating whether something wrong with the printer.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Used to finish configuring this printer after its settings have been set.
        /// </summary>
        /// <remarks>
        ///  The printer configures the PrintTicket in this method after it has determined its default page size and orientation.
        /// </remarks>
        /// <param name="pageOrientation">The page orientation that should be set for the print ticket</param>
        void FinalizePrintTicketForPrinting(PageOrientation pageOrientation);
    }
}
