using System.Collections.Generic;
using System.Windows.Xps.Packaging;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Used to send <see cref="XpsDocument"/> instances to an <see cref="IPrinter"/> instance.
    /// </summary>
    public interface IPrintService
    {
        /// <summary>
        /// Gets the available printers on the system.
        /// </summary>
        IEnumerable<IPrinter> AvailablePrinters { get; }

        /// <summary>
        /// Gets the currently set default printer; may be null.
        /// </summary>
        IPrinter DefaultPrinter { get; }

        /// <summary>
        /// Gets or sets the printer that will print the next print job; may be null.
        /// </summary>
        IPrinter CurrentPrinter { get; set; }

        /// <summary>
        /// Used to print the specified <see cref="XpsDocument"/> on the current printer.
        /// </summary>
        void Print(XpsDocument xpsDocument);

        /// <summary>
        /// Used to print the specified <see cref="XpsDocument"/> on the specified printer.
        /// </summary>
        /// <param name="xpsDocument">The document to print.</param>
        /// <param name="printer">The printer to use to print the document.</param>
        void Print(XpsDocument xpsDocument, IPrinter printer);

        /// <summary>
        /// Used to refresh the current printer registry.
        /// </summary>
        void Refresh();
    }
}
