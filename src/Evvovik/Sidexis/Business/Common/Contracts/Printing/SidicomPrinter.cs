using System.Collections.Generic;
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    /// <summary>
    /// A printer of a DICOM print plugin, as the print service lists it.
    /// </summary>
    public class SidicomPrinter
    {
        public SidicomPrinter(string name, Size pageResolution, SidicomPaperSize currentPaperSize, IEnumerable<SidicomPaperSize> supportedPaperSizes, SidicomPrinterPageOrientation pageOrientation)
        {
            Name = name;
            PageResolution = pageResolution;
            CurrentPaperSize = currentPaperSize;
            SupportedPaperSizes = supportedPaperSizes;
            PageOrientation = pageOrientation;
        }

        public string Name { get; private set; }

        public Size PageResolution { get; private set; }

        public SidicomPaperSize CurrentPaperSize { get; private set; }

        public IEnumerable<SidicomPaperSize> SupportedPaperSizes { get; private set; }

        public SidicomPrinterPageOrientation PageOrientation { get; private set; }
    }

    /// <summary>
    /// A paper size of a DICOM printer: the whole sheet and the part that can be printed.
    /// </summary>
    public class SidicomPaperSize
    {
        public SidicomPaperSize(string name, Size size, Size printableArea)
        {
            Name = name;
            Size = size;
            PrintableArea = printableArea;
        }

        public string Name { get; private set; }

        public Size Size { get; private set; }

        public Size PrintableArea { get; private set; }
    }
}
