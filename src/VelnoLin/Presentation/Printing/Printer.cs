/*
 * Wraps a print queue and a working print ticket behind IPrinter. Page resolution, paper size and
 * orientation are read from the queue against that ticket, and changes are written into the
 * ticket. Read failures signalled by FenterixInvalidValueException are logged as warnings and
 * answered with fallbacks rather than thrown. Before printing, FinalizePrintTicketForPrinting
 * builds and validates FinalPrintTicket from the working ticket's resolution and size plus a
 * chosen orientation. It commits the queue only for local printers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Printing;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;

namespace VelnoLin.Presentation.Printing
{
    internal sealed class Printer : IPrinter
    {
        private static readonly ILogger Logger = LoggerService.GetInstance().GetLogger(typeof(Printer));

        /// <summary>
        /// True only after a non-Portrait orientation has been written to PrintTicket. Setting
        /// Portrait clears it, and the getter then skips the queue.
        /// </summary>
        private bool _isPageOrientationSetOnce;

        /// <summary>
        /// A printer of the queue; its settings start from the queue's user print ticket (or the default one).
        /// </summary>
        internal Printer(PrintQueue printQueue)
        {
            PrintQueue = printQueue;
            PrintTicket = printQueue.TryToGetUserPrintTicket();
        }

        public string Name => PrintQueue.Name;

        public Point PageResolution
        {
            get
            {
                try
                {
                    return PrintQueue.GetCurrentPageResolution(PrintTicket);
                }
                catch (FenterixInvalidValueException)
                {
                    Logger.Warn("The page resolution of the printer '" + Name
                                                           + "' could not be got as the printer has an error!");
                }

                // An empty Point, (0,0), stands for an unreadable resolution, so callers must
                // handle zero values.
                return new Point();
            }
        }

        public PaperSize PageSize
        {
            get
            {
                try
                {
                    // The supported sizes are passed along, so each read also enumerates the
                    // queue's paper sizes.
                    return PrintQueue.GetCurrentPaperSize(PrintTicket, SupportedPaperSizes);
                }
                catch (FenterixInvalidValueException)
                {
                    Logger.Warn("The page size of the printer '" + Name + "' could not be got as the printer has an error!");
                }

                // Null, not an exception, signals a printer in error, so callers of the getter
                // must check for it.
                return null;
            }
            set
            {
                // Only the working ticket changes here. FinalPrintTicket picks the size up at the
                // next finalization.
                PrintTicket.PageMediaSize = PrintQueue.ToPageMediaSize(value);
                Logger.Debug($"The page size of the printer '{Name}' is set to value={value.WrappedPaperSize}");
            }
        }

        public IEnumerable<PaperSize> SupportedPaperSizes => PrintQueue.GetSupportedPaperSizes();
        
        public PageOrientation PageOrientation
        {
            get
            {
                try
                {
                    // Until a non-Portrait value has been set, this returns Portrait without
                    // asking the queue, even if the user ticket carried another orientation.
                    if (!_isPageOrientationSetOnce)
                    {
                        return PageOrientation.Portrait;
                    }

                    return PrintQueue.GetCurrentPageOrientation(PrintTicket);
                }
                catch (FenterixInvalidValueException)
                {
                    Logger.Warn("The native page orientation of the printer '" + Name
                                                           + "' could not be got as the printer has an error!");
                }

                return PageOrientation.Portrait;
            }
            set
            {
                if (value == PageOrientation.Portrait)
                {
                    // Leaves PrintTicket.PageOrientation as it was. A ticket that earlier got
                    // Landscape keeps it, while the getter reports Portrait.
                    _isPageOrientationSetOnce = false;
                    // Had to delete setting PageOrientation to portrait, as under windows 7 it crashed the
                    // whole application, but is needed to be set for displaying the print preview and others!
                    return;
                }

                PrintTicket.PageOrientation = value.ToDotNetPageOrientation();
                _isPageOrientationSetOnce = true;
                Logger.Debug($"The page orientation of the printer '{Name}' is set to value={value}");
            }
        }

        public PageOrientation NativePageOrientation
        {
            // Unlike PageOrientation, this always queries the queue with the working ticket,
            // whatever the flag says.
            get
            {
                try
                {
                    return PrintQueue.GetCurrentPageOrientation(PrintTicket);
                }
                catch (FenterixInvalidValueException)
                {
                    Logger.Warn("The native page orientation of the printer '" + Name
                                                           + "' could not be got as the printer has an error!");
                }

                return PageOrientation.Portrait;
            }
        }

        public bool TrySetPageOrientationOnCurrentPrintTicket(PageOrientation pageOrientation, out PageOrientation? previousPageOrientation)
        {
            // Read before anything changes, so the caller can restore it. For example, native
            // Portrait and requested Landscape give previous Portrait, a final ticket with
            // Landscape, PrintTicket set to Landscape and a return of true.
            previousPageOrientation = NativePageOrientation;
            // The print service prints with the final ticket, which carries the orientation whether or not it changes.
            FinalizePrintTicketForPrinting(pageOrientation);
            // When the orientations are equal, the working ticket is left untouched and false is
            // returned, but FinalPrintTicket has already been rebuilt.
            if (previousPageOrientation == pageOrientation)
            {
                return false;
            }

            // Only the working ticket changes here, because the final ticket already took this
            // orientation from the argument.
            PrintTicket.PageOrientation = pageOrientation.ToDotNetPageOrientation();
            return true;
        }

        public PrinterType Type => PrintQueue.GetPrinterType();

        /// <summary>
        /// Type is recomputed from the queue on each read, so this property can query the queue
        /// several times.
        /// </summary>
        public bool HasError => PrintQueue.IsInError || PrintQueue.IsServerUnknown || PrintQueue.DefaultPrintTicket is null || Type == PrinterType.Unknown;
        
        internal PrintQueue PrintQueue { get; }

        internal PrintTicket PrintTicket { get; }

        /// <summary>
        /// Null until FinalizePrintTicketForPrinting has run once.
        /// </summary>
        internal PrintTicket FinalPrintTicket { get; private set; }

        /// <summary>
        ///     Finalizes the the <see cref="PrintTicket" /> to be used for printing.
        ///     First of all, as the print ticket needs to be set completely,
        ///     Some basic settings are taken from the <see cref="PrintQueue" />.Default print ticket.
        ///     Afterwards the given media size and the orientation are set.
        /// </summary>
        public void FinalizePrintTicketForPrinting(PageOrientation pageOrientation)
        {
            // Only resolution and media size are copied from the working ticket. Its other
            // settings are not carried into the new ticket.
            PrintTicket printTicket = new PrintTicket
            {
                PageResolution = PrintTicket.PageResolution,
                PageMediaSize = PrintTicket.PageMediaSize,
                PageOrientation = pageOrientation.ToDotNetPageOrientation()
            };

            FinalPrintTicket = PrintQueue.GetAndValidatePrintTicket(printTicket);

            if (Type == PrinterType.Local)
            {
                // Only local printers are committed; for any other type the queue is left
                // uncommitted.
                PrintQueue.Commit();
            }
        }
    }
}
