using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;

namespace Evvovik.Sidexis.Business.Common.Printing
{
  /// <summary>
  /// A plain stand-in of the DICOM print service: DICOM printers are devices, and none is here, so it knows no printer
  /// and the printer gateway lists the Windows printers alone.
  /// </summary>
  public class SidicomPrintService : ISidicomPrintService
  {
    public IEnumerable<SidicomPrinter> AvailablePrinters => Enumerable.Empty<SidicomPrinter>();
  }
}
