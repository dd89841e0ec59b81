/*
 * Wraps the local print server: it lists local and connected print queues, picks a default and a
 * current printer, and sends XPS documents to a chosen queue. The printer lists are built lazily.
 * Reading any property before a successful Refresh triggers one, and the results are cached until
 * Refresh is called again. Refresh restores the current printer from station-specific
 * configuration. After each print, the current printer's name, paper size and orientation are
 * stored so the next Refresh can restore them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
  /// <inheritdoc />
  public sealed class PrintService : IPrintService
  {
    /// <summary>
    /// Serializes Refresh and the CurrentPrinter setter, since both rewrite the printer fields.
    /// </summary>
    private readonly object _lock;
    private readonly ILogger _logger;
    private readonly IFenterixCategorizedConfiguration _configuration;
    private Printer _currentPrinter;
    private Printer _defaultPrinter;
    private static readonly EnumeratedPrintQueueTypes[] PrintersToCollect = { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections };
    private IList<Printer> _availablePrinters;
    /// <summary>
    /// Set to true only after Refresh completes without error; while it is false, each property
    /// getter calls Refresh first. A failed Refresh leaves it unchanged.
    /// </summary>
    private bool _performRefresh;

    /// <inheritdoc cref="PrintService" />
    public PrintService(IFenterixCategorizedConfiguration configuration, ILoggerService loggerService)
    {
      _lock = new object();
      _configuration = configuration;
      _logger = loggerService.GetLogger(GetType());
    }

    /// <inheritdoc />
    public IEnumerable<IPrinter> AvailablePrinters => _performRefresh ? _availablePrinters : ((Func<IEnumerable<IPrinter>>)(() =>
    {
      Refresh();
      return _availablePrinters;
    }))();

    /// <inheritdoc />
    public IPrinter DefaultPrinter
    {
      get
      {
        try
        {
          return _performRefresh ? _defaultPrinter : ((Func<IPrinter>) (() =>
          {
            Refresh();
            return _defaultPrinter;
          }))();
        }
        catch (PrintSystemException printSystemException)
        {
          _logger.Error("Error obtaining the printer queue of the default printer.", printSystemException);
          return null;
        }
      }
    }

    /// <inheritdoc />
    public IPrinter CurrentPrinter
    {
      get => _performRefresh ? _currentPrinter : ((Func<IPrinter>) (() =>
      {
        Refresh();
        return _currentPrinter;
      }))();
      set
      {
        lock (_lock)
        {
          // Makes sure _availablePrinters is populated before it is searched.
          if (!_performRefresh)
            Refresh();

          // Matches by name rather than by reference, so a printer object from an earlier Refresh
          // still resolves. A null value, or a name no longer in the list, falls back to the
          // default printer.
          _currentPrinter = _availablePrinters.FirstOrDefault((Func<Printer, bool>) (printer => printer.Name == value?.Name)) ?? _defaultPrinter;
        }
      }
    }

    /// <inheritdoc />
    public void Print(XpsDocument xpsDocument)
    {
      Print(xpsDocument, CurrentPrinter);
    }

    /// <inheritdoc />
    public void Print(XpsDocument xpsDocument, IPrinter printer)
    {
      // An IPrinter that is not a Printer becomes null here and reaches the null assertion in the
      // private overload.
      var targetPrinter = printer as Printer;
      Print((object) xpsDocument, (object) targetPrinter);

      // Stores the settings of CurrentPrinter, which may differ from the printer argument just
      // used.
      PersistCurrentPrinterConfiguration();
    }

    /// <inheritdoc />
    public void Refresh()
    {
      lock (_lock)
      {
        try
        {
          var printServer = new LocalPrintServer();
          _availablePrinters = printServer.GetPrintQueues(PrintersToCollect).Select((Func<PrintQueue, Printer>) (printQueue => new Printer(printQueue))).ToList();

          try
          {
            _defaultPrinter = new Printer(LocalPrintServer.GetDefaultPrintQueue());
          }
          catch (PrintQueueException ex)
          {
            var printException = ex;
            _logger.Warn(string.Format("Could not get default print queue: {0}", (object) printException));
            // The queue whose default lookup failed is removed, and the first remaining queue
            // becomes the default. If no queue, or more than one, has that name, Single throws and
            // the outer catch clears everything.
            var printer = _availablePrinters.Single((Func<Printer, bool>) (availablePrinter => availablePrinter.PrintQueue.Name == printException.PrinterName));
            _availablePrinters.Remove(printer);
            _defaultPrinter = _availablePrinters.FirstOrDefault();
          }

          // Runs after the default is settled because the default is the fallback when the saved
          // printer is absent.
          _currentPrinter = GetPrinterFromConfigurationOrDefault(_configuration.LoadStationSpecificConfigurationFor<PrinterConfiguration>(), _availablePrinters, _defaultPrinter);
          _performRefresh = true;
        }
        catch (Exception ex)
        {
          // Any failure leaves an empty list and null printers, so callers see no printers rather
          // than a partial result.
          _availablePrinters = new List<Printer>();
          _defaultPrinter = null;
          _currentPrinter = null;

          _logger.Warn("Could not update available printers, default, and current printer.", ex);
        }
      }
    }

    /// <summary>
    /// Returns the configured printer by name and applies its saved orientation and paper size. If
    /// the saved paper size name is not supported, the printer keeps its current size. Without a
    /// match it returns the default, then the first available printer, then null for an empty list.
    /// </summary>
    private static Printer GetPrinterFromConfigurationOrDefault(object configuration, IList<Printer> availablePrinters, object defaultPrinter)
    {
      var printerConfiguration = (PrinterConfiguration) configuration;
      var printer = availablePrinters.FirstOrDefault((Func<Printer, bool>) (availablePrinter => availablePrinter.Name == printerConfiguration.PrinterName));
      if (printer != null)
      {
        printer.PageOrientation = printerConfiguration.PageOrientation;
        printer.PageSize = printer.SupportedPaperSizes.FirstOrDefault((Func<PaperSize, bool>) (i => i.Name == printerConfiguration.PaperSizeName)) ?? printer.PageSize;
      }
      else
        printer = (Printer) defaultPrinter;

      return printer ?? availablePrinters.FirstOrDefault();
    }

    private static void Print(object document, object targetPrinter)
    {
      var xpsDocument = (XpsDocument) document;
      var printer = (Printer) targetPrinter;

      Assertion.NotNull((object) xpsDocument, () => (object) xpsDocument);
      Assertion.NotNull((object) printer, () => (object) printer);

      var documentSequence = xpsDocument.GetFixedDocumentSequence();
      var writer = PrintQueue.CreateXpsDocumentWriter(printer.PrintQueue);
      // A document without a fixed document sequence is not sent to the printer.
      if (documentSequence == null)
        return;

      // The same ticket goes on the sequence and into Write, so both carry the printer's final
      // settings.
      var printTicket = printer.FinalPrintTicket;
      documentSequence.PrintTicket = printTicket;

      writer.Write(documentSequence, printTicket);
    }

    private void PersistCurrentPrinterConfiguration()
    {
      // Reading CurrentPrinter may itself run Refresh if no successful refresh has happened yet.
      var printer = CurrentPrinter;
      if (_configuration == null || printer == null)
      {
        _logger.Warn("Could not persist current printer configuration as configuration instance or current printer is not available (i.e. null)!");
        return;
      }

      var configuration = _configuration;
      var newPrinterConfiguration = new PrinterConfiguration { PrinterName = printer.Name, PaperSizeName = printer.PageSize.Name, PageOrientation = printer.PageOrientation };
      configuration.StoreStationSpecificConfigurationFor<PrinterConfiguration>(newPrinterConfiguration);
    }
  }
}
