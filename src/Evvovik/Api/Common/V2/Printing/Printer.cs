using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Api.Common.V2.Printing
{
  /// <summary>
  /// A printer that pages can be sent to: a Windows printer or a DICOM print plugin, with its
  /// resolution, current and supported paper sizes and page orientation.
  /// </summary>
  public class Printer
  {
    public Printer(string name, Size pageResolution, PaperSize currentPaperSize, IEnumerable<PaperSize> supportedPaperSizes, PageOrientation pageOrientation, PrinterType printerType)
    {
      this.Name = name;
      this.PageResolution = pageResolution;
      this.CurrentPaperSize = currentPaperSize;
      this.SupportedPaperSizes = supportedPaperSizes.ToList();
      this.PageOrientation = pageOrientation;
      this.PrinterType = printerType;
    }

    public string Name { get; private set; }
    public Size PageResolution { get; private set; }

    /// <summary>
    /// The paper a print goes on; choose one of SupportedPaperSizes by name before printing.
    /// </summary>
    public PaperSize CurrentPaperSize { get; set; }

    public IReadOnlyCollection<PaperSize> SupportedPaperSizes { get; private set; }

    /// <summary>
    /// The orientation a print uses; the printer's own setting is restored afterwards.
    /// </summary>
    public PageOrientation PageOrientation { get; set; }

    public PrinterType PrinterType { get; private set; }
  }

  /// <summary>
  /// A paper size by name, with its size and the area that can be printed on.
  /// </summary>
  public class PaperSize
  {
    public PaperSize(string name, Size size, Size printableArea)
    {
      this.Name = name;
      this.Size = size;
      this.PrintableArea = printableArea;
    }

    public string Name { get; private set; }
    public Size Size { get; private set; }
    public Size PrintableArea { get; private set; }
  }

  public enum PageOrientation
  {
    Automatic,
    Portrait,
    Landscape
  }

  public enum PrinterType
  {
    WindowsPrinter,
    DicomPrintPlugin
  }

  public interface IPrinterGateway
  {
    IEnumerable<Printer> GetAvailablePrinters();

    /// <summary>
    /// Throws when the printer or, for a Windows printer, its current paper size is no longer
    /// available.
    /// </summary>
    void Print(IEnumerable<System.Windows.Media.Imaging.BitmapSource> pages, Printer printer);
  }
}
