/*
 * Lists and prints on two kinds of printers behind one API: Windows printers from the print
 * service and DICOM print plugins from the sidicom print service. Both kinds are mapped to API
 * Printer objects tagged with their PrinterType. When printing, the matching device is found again
 * by name, so a Printer is linked to its device only through its name and type. Windows printing
 * briefly changes the device's orientation and paper size. Plugin printing first converts each
 * page to a raster image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Common.V2.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Export;
using PaperSize = Evvovik.Api.Common.V2.Printing.PaperSize;
using PrinterType = Evvovik.Api.Common.V2.Printing.PrinterType;

namespace Evvovik.Api.Common.V2.Internal.Printing
{
    internal class PrinterGateway : IPrinterGateway
    {
        private readonly IPrintService _printService;
        private readonly ISidicomPrintService _sidicomPrintService;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly IBitmapPrinter _bitmapPrinter;

        public PrinterGateway(IPrintService printService, ISidicomPrintService sidicomPrintService,
            IExportPluginsFactory exportPluginsFactory, IBitmapPrinter bitmapPrinter)
        {
            _printService = printService;
            _sidicomPrintService = sidicomPrintService;
            _exportPluginsFactory = exportPluginsFactory;
            _bitmapPrinter = bitmapPrinter;
        }


        public IEnumerable<Printer> GetAvailablePrinters()
        {
            var windowsPrinters = GetWindowsPrinters();
            var sidicomPrinters = GetSidicomPrinters();
            // Windows printers come first, then plugin printers. The mapping selects are deferred,
            // so each Printer object is built only when the result is enumerated.
            return windowsPrinters.Concat(sidicomPrinters);
        }

        public void Print(IEnumerable<BitmapSource> pages, Printer printer)
        {
            // Only the plugin type takes the DICOM path; any other type is treated as a Windows
            // printer.
            if (printer.PrinterType == PrinterType.DicomPrintPlugin)
            {
                PrintOnDicomPrintPlugin(pages, printer);
                return;
            }

            PrintOnWindowsPrinter(pages, printer);
        }

        private void PrintOnWindowsPrinter(IEnumerable<BitmapSource> pages, Printer printer)
        {
            // The first device whose name exactly equals the requested name is used.
            var fenterixPrinter = _printService.AvailablePrinters.FirstOrDefault(p => p.Name == printer.Name);
            if (fenterixPrinter == null)
                throw new ArgumentException($"The windows printer '{printer.Name}' to print on was not found.");

            // The device's current orientation and paper size are saved so they can be put back
            // after printing, returning the shared printer object to its earlier settings.
            var currentOrientation = fenterixPrinter.PageOrientation;
            var currentPaperSize = fenterixPrinter.PageSize;

            fenterixPrinter.PageOrientation = printer.PageOrientation.ToFenterixPageOrientation();
            // The requested paper size is looked up by name among the device's supported sizes.
            // Dimensions are not compared, so a size with the same name but different measurements
            // still matches.
            fenterixPrinter.PageSize = GetFenterixPaperSize(printer.CurrentPaperSize, fenterixPrinter.SupportedPaperSizes);
            _bitmapPrinter.Print(pages, fenterixPrinter);

            fenterixPrinter.PageOrientation = currentOrientation;
            fenterixPrinter.PageSize = currentPaperSize;
        }

        private static VelnoLin.Presentation.Printing.Contracts.PaperSize GetFenterixPaperSize(PaperSize requestedPaperSize,
            IEnumerable<VelnoLin.Presentation.Printing.Contracts.PaperSize> supportedPaperSizes)
        {
            var paperSize = supportedPaperSizes.FirstOrDefault(ps => ps.Name == requestedPaperSize.Name);
            if (paperSize == null)
                throw new ArgumentException(
                    $"The paper size '{requestedPaperSize.Name}' that you requested is not supported by this printer.");

            return paperSize;
        }

        private void PrintOnDicomPrintPlugin(IEnumerable<BitmapSource> pages, Printer printer)
        {
            var plugin = _exportPluginsFactory.GetPrintPlugins().FirstOrDefault(p => p.Name == printer.Name);
            if (plugin == null)
                throw new ArgumentException(
                    $"The sidicom print plugin '{printer.Name}' to perform the dicom print was not found.");

            // Each page is converted using its own physical pixel sizes in X and Y. The conversion
            // is deferred and runs as the plugin enumerates the pages.
            plugin.Print(pages.Select(p => p.ToFenterixRasterImage(p.GetPhysicalPixelSizeX(), p.GetPhysicalPixelSizeY())));
        }

        private IEnumerable<Printer> GetWindowsPrinters()
        {
            return _printService.AvailablePrinters.Select(FenterixPrinterToApi);
        }

        private static Printer FenterixPrinterToApi(IPrinter fenterixPrinter)
        {
            // The device's page resolution X and Y become a Size, and each paper size is rebuilt
            // from its name, width, height and printable area.
            return new Printer(fenterixPrinter.Name, new Size(fenterixPrinter.PageResolution.X, fenterixPrinter.PageResolution.Y),
                new PaperSize(fenterixPrinter.PageSize.Name, new Size(fenterixPrinter.PageSize.Width, fenterixPrinter.PageSize.Height),
                    fenterixPrinter.PageSize.PrintableArea),
                fenterixPrinter.SupportedPaperSizes.Select(paperSize => new PaperSize(paperSize.Name,
                    new Size(paperSize.Width, paperSize.Height), paperSize.PrintableArea)),
                fenterixPrinter.PageOrientation.ToApiPageOrientation(), PrinterType.WindowsPrinter);
        }

        private IEnumerable<Printer> GetSidicomPrinters()
        {
            return _sidicomPrintService.AvailablePrinters.Select(SidicomPrinterToApi);
        }

        private static Printer SidicomPrinterToApi(SidicomPrinter sidicomPrinter)
        {
            // Plugin printers already carry their resolution and paper sizes as Size values, so
            // these are passed on directly.
            return new Printer(sidicomPrinter.Name, sidicomPrinter.PageResolution,
                new PaperSize(sidicomPrinter.CurrentPaperSize.Name, sidicomPrinter.CurrentPaperSize.Size,
                    sidicomPrinter.CurrentPaperSize.PrintableArea),
                sidicomPrinter.SupportedPaperSizes.Select(
                    s => new PaperSize(s.Name, s.Size, s.PrintableArea)), sidicomPrinter.PageOrientation.ToApiPageOrientation(), PrinterType.DicomPrintPlugin);
        }
    }
}
