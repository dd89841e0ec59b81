/*
 * Exposes the printers that this print service makes available.
 */
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public interface ISidicomPrintService
    {
        IEnumerable<SidicomPrinter> AvailablePrinters { get; }
    }
}
