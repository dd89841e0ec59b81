using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;
using DrawingPaperSize = System.Drawing.Printing.PaperSize;
using PaperSize = VelnoLin.Presentation.Printing.Contracts.PaperSize;
using PageOrientation = VelnoLin.Presentation.Printing.Contracts.PageOrientation;
using PrinterSettings = System.Drawing.Printing.PrinterSettings;

namespace VelnoLin.Presentation.Printing
{
  /// <summary>
  /// The supporting methods to extends the <see cref="PrintQueue" /> from WPF.
  /// </summary>
  internal static class PrintQueueExtensions
  {
    private static readonly ILogger Logger = LoggerService.GetInstance().GetLogger(typeof(PrintQueueExtensions));

    // NOTE: Caches the already resolved supported paper sizes for a specific printer.
    private static readonly IDictionary<string, IEnumerable<PageMediaSize>> CachedSupportedPageMediaSizes;

    /// <summary>
    /// Static initializer.
    /// </summary>
    static PrintQueueExtensions()
    {
      CachedSupportedPageMediaSizes = new Dictionary<string, IEnumerable<PageMediaSize>>();
    }

    /// <summary>
    /// Tries to ge the user configured print ticket.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <returns>The print ticket.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue</exception>
    public static PrintTicket TryToGetUserPrintTicket(this PrintQueue printQueue)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));

      var result = printQueue.UserPrintTicket;

      if (result == null)
      {
        // The default ticket is used only when no user ticket exists. If both are missing, the
        // result is null after the warning.
        result = printQueue.DefaultPrintTicket;

        if (result == null)
        {
          Logger.Warn("An error in the print queue " + printQueue.FullName + " occurred.");
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the type of the printer.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <returns>The printer type.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue</exception>
    public static PrinterType GetPrinterType(this PrintQueue printQueue)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));

      var name = printQueue.QueuePort?.Name;

      // A queue with no port, or with an empty port name, is Unknown.
      if (string.IsNullOrEmpty(name))
      {
        return PrinterType.Unknown;
      }

      // A port name starting with "TS", ignoring case, is classed as Remote; every other
      // non-empty port name is Local.
      if (!name.ToLowerInvariant().StartsWith("TS".ToLowerInvariant()))
      {
        return PrinterType.Local;
      }

      return PrinterType.Remote;
    }

    /// <summary>
    /// Gets the list of the supported paper sizes based on default power shell command Get-PrinterPaperSize.
    /// </summary>
    /// <param name="printQueue">The printer.</param>
    /// <returns>The list of supported paper sizes.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue</exception>
    public static IEnumerable<PaperSize> GetSupportedPaperSizes(this PrintQueue printQueue)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));

      // The System.Drawing settings are bound by the queue's full name, so the listed paper sizes
      // come from that driver.
      var printerSettings = new PrinterSettings {PrinterName = printQueue.FullName};

      // One imageable area from the queue's capabilities is applied to every paper size in the
      // list.
      var pageImageableArea = printQueue.GetPrintCapabilities().PageImageableArea;

      // NOTE: All sizes in hundredth-inch, it has to be multiplied by 96 / 100.
      //       HP Universal Print Driver PCL 6 returns paper sizes in hundredth-inch
      //       Microsoft XPS Document Writer returns paper sizes in hundredth-inch
      return printerSettings.PaperSizes
                            .Cast<DrawingPaperSize>()
                            .Select(paperSize => new PaperSize(paperSize, CalculatePrintableArea(paperSize, pageImageableArea)))
                            .Where(IsPaperSizeValid)
                            .OrderBy(paperSize => paperSize.Name)
                            .ToList();
    }

    /// <summary>
    /// Converts provided paper size to page media size or throws exception in case of error.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="paperSize">Supported paper size.</param>
    /// <returns>Found supported page media size.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue, paperSize</exception>
    public static PageMediaSize ToPageMediaSize(this PrintQueue printQueue, PaperSize paperSize)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));
      if (paperSize == null) throw new ArgumentNullException(nameof(paperSize));

      var foundPageMediaSize = GetSupportedMediaSizes(printQueue)
                               .FirstOrDefault(supportedMediaPageSize => DoesPaperSizeFitToPageMediaSize(paperSize, supportedMediaPageSize));

      if (foundPageMediaSize == null)
      {
        // When nothing matches, the size is returned under the Unknown name with the paper's own
        // width and height, so callers always get a value.
        foundPageMediaSize = new PageMediaSize(PageMediaSizeName.Unknown, paperSize.Width, paperSize.Height);
      }

      return foundPageMediaSize;
    }

    /// <summary>
    /// Gets the current print ticket by combining and validating current printer setup.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="printTicket">The print ticket.</param>
    /// <returns>The modified print ticket by using provided print ticket and printer default values.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue, printTicket</exception>
    public static PrintTicket GetAndValidatePrintTicket(this PrintQueue printQueue, PrintTicket printTicket)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));
      if (printTicket == null) throw new ArgumentNullException(nameof(printTicket));

      var userPrintTicket = printQueue.TryToGetUserPrintTicket();

      // The merge needs a base ticket. If neither the user ticket nor the default ticket exists,
      // this stops here instead of failing inside the XML load.
      Assertion.NotNull(userPrintTicket, () => userPrintTicket);

      PrintTicket result;

      using (var memoryStream = new MemoryStream())
      {
        // NOTE: Hardware based printer on hold the print ticket will be validated out of luck and returning always default print ticket.

        // NOTE: We have to recreate print ticket because 32bit printer don't like 64bit stream.

        var document = XDocument.Load(userPrintTicket.GetXmlStream());

        if (document.Root != null)
        {
          var nodeFeature = XName.Get("Feature", document.Root.Name.NamespaceName);

          var nodeOption = XName.Get("Option", document.Root.Name.NamespaceName);

          var attributeName = XName.Get("name");

          const string featureNameAttributeLookupValue = "ns0000:JobhpApplicationName";

          // Only Option children of the Feature whose name equals the lookup value, ignoring case,
          // are rewritten. All other features pass through unchanged.
          IEnumerable<XElement> elements = from el in document.Root.Elements()
                                           where el.Name == nodeFeature
                                           where el.Attribute(attributeName)?.Value != null && string.Equals(el.Attribute(attributeName)?.Value, featureNameAttributeLookupValue, StringComparison.InvariantCultureIgnoreCase)
                                           from element in el.Elements()
                                           where element.Name == nodeOption
                                           select element;

          elements.ForEach(element =>
                           {
                             var oldValue = element.Attribute(attributeName)?.Value;

                             // Options with no name or a blank name are left untouched.
                             if (string.IsNullOrWhiteSpace(oldValue))
                             {
                               return;
                             }

                             var position = oldValue.IndexOf(':');

                             // Every character outside ASCII letters and digits becomes "_",
                             // including the colon that separates prefix and name, which the step
                             // above restores.
                             var sb = new StringBuilder(Regex.Replace(oldValue, "[^a-zA-Z0-9]", "_"));

                             if (position != -1)
                             {
                               // The regex swaps each character for exactly one character, so
                               // indices are kept and the first colon can be put back at its old
                               // position. For example, "ns0000:Foo-Bar" becomes "ns0000:Foo_Bar".
                               // Any later colons stay as underscores.
                               sb[position] = ':';
                             }

                             element.SetAttributeValue(attributeName, sb.ToString());
                           });
        }

        // The edited document is serialized into the stream, and a new ticket is built from it, so
        // the edits reach the merge and the queue's own ticket object is never changed.
        document.Save(memoryStream);

        // The stream has to be rewound after saving, or the ticket constructor would start reading
        // at the end and find no XML.
        memoryStream.Seek(0, SeekOrigin.Begin);

        var recreatedPrintTicket = new PrintTicket(memoryStream);

        // The caller's ticket is merged over the recreated user ticket at job scope, so its
        // settings take priority and the queue fills in or corrects the rest.
        var validationResult = printQueue.MergeAndValidatePrintTicket(recreatedPrintTicket, printTicket, PrintTicketScope.JobScope);

        result = validationResult.ValidatedPrintTicket;
      }

      return result;
    }

    /// <summary>
    /// Gets the current page resolution by realizing the interconnection between the system and a specific printer for example Microsoft XPS Document Writer.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="printTicket">The print ticket to use setup values from.</param>
    /// <returns>The resolution in pixels per inch in both directions.</returns>
    public static Point GetCurrentPageResolution(this PrintQueue printQueue, PrintTicket printTicket)
    {
      var validatedPrintTicket = printQueue.GetAndValidatePrintTicket(printTicket);

      var pageResolution = validatedPrintTicket.PageResolution;

      int? printableWidth = pageResolution?.X;

      int? printableHeight = pageResolution?.Y;

      // The explicit resolution is used only when both X and Y are present; otherwise the
      // qualitative level below decides.
      if (printableWidth.HasValue && printableHeight.HasValue)
      {
        return new Point(printableWidth.Value, printableHeight.Value);
      }

      // NOTE: Not helpful for example Microsoft XPS Document Writer or HP Universal Print Driver PCL-6.
      var qualitativeResolution = pageResolution?.QualitativeResolution ?? PageQualitativeResolution.Default;

      switch (qualitativeResolution)
      {
        case PageQualitativeResolution.Default:
        case PageQualitativeResolution.Normal:
        case PageQualitativeResolution.Other:
        case PageQualitativeResolution.Unknown:
          // Default, Normal, Other and Unknown all map to 600 dpi, which is also the result for
          // any value not listed.
          return new Point(600d, 600d);

        case PageQualitativeResolution.Draft:
          return new Point(300d, 300d);

        case PageQualitativeResolution.High:
          return new Point(1200d, 1200d);
      }

      return new Point(600d, 600d);
    }

    /// <summary>
    /// Gets the current paper size using page media size and page imageable area.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="printTicket">The print ticket.</param>
    /// <param name="supportedPaperSizes">The supported paper sizes.</param>
    /// <returns>The current paper size which can differ from the power shell command Get-PrinterPaperSize.</returns>
    /// <remarks>
    /// Be careful with this method especially to use supported paper sizes from Microsoft API using PrintQueue.GetPrintCapabilities().PageMediaSizeCapability.
    /// </remarks>
    public static PaperSize GetCurrentPaperSize(this PrintQueue printQueue, PrintTicket printTicket, IEnumerable<PaperSize> supportedPaperSizes)
    {
      var validatedPrintTicket = printQueue.GetAndValidatePrintTicket(printTicket);

      var pageMediaSize = validatedPrintTicket.PageMediaSize;

      // NOTE: The PrintCapabilities.PageMediaSizeCapability will return not supported paper sizes!

      var pageImageableArea = printQueue.GetPrintCapabilities().PageImageableArea;

      // The first supported size inside the tolerance wins, so the order of the list decides ties.
      // With the list from GetSupportedPaperSizes that order is by name.
      var paperSize = supportedPaperSizes.FirstOrDefault(supportedPaperSize => DoesPaperSizeFitToPageMediaSize(supportedPaperSize, pageMediaSize));

      if (paperSize != null)
      {
        return paperSize;
      }

      // The media size from the ticket is in 1/96 inch and is converted back to hundredths of an
      // inch so it has the same units as the driver paper sizes. For example, 816 / 0.96 gives
      // 850. A missing dimension becomes 0.
      var powerShellPaperSize = new DrawingPaperSize(PageMediaSizeName.Unknown.ToString(), (int) Math.Round(ToHundredthsOfInch(pageMediaSize.Width ?? 0), 0), (int) Math.Round(ToHundredthsOfInch(pageMediaSize.Height ?? 0), 0));

      // The fallback paper is named Unknown and gets its printable area from the same imageable
      // area as the supported sizes.
      return new PaperSize(powerShellPaperSize, CalculatePrintableArea(powerShellPaperSize, pageImageableArea));
    }

    /// <summary>
    /// Gets the current paper size using page media size and page imageable area.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="printTicket">The print ticket.</param>
    /// <returns>The current paper size which can differ from the power shell command Get-PrinterPaperSize.</returns>
    /// <exception cref="System.ArgumentNullException">printQueue</exception>
    /// <remarks>
    /// Be careful with this method especially to use supported paper sizes from Microsoft API using PrintQueue.GetPrintCapabilities().PageMediaSizeCapability.
    /// </remarks>
    public static PaperSize GetCurrentPaperSize(this PrintQueue printQueue, PrintTicket printTicket)
    {
      if (printQueue == null) throw new ArgumentNullException(nameof(printQueue));

      // Without a supplied list, the supported paper sizes are queried from the driver again on
      // every call.
      return printQueue.GetCurrentPaperSize(printTicket, printQueue.GetSupportedPaperSizes());
    }

    /// <summary>
    /// Gets the current print orientation.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <param name="printTicket">The print ticket.</param>
    /// <returns>The page orientation.</returns>
    public static PageOrientation GetCurrentPageOrientation(this PrintQueue printQueue, PrintTicket printTicket)
    {
      var validatedPrintTicket = printQueue.GetAndValidatePrintTicket(printTicket);

      // A missing orientation is treated as Unknown. Reverse orientations are folded into their
      // plain counterparts.
      var pageOrientation = validatedPrintTicket.PageOrientation ?? System.Printing.PageOrientation.Unknown;

      switch (pageOrientation)
      {
        case System.Printing.PageOrientation.Landscape:
        case System.Printing.PageOrientation.ReverseLandscape:
          return PageOrientation.Landscape;

        case System.Printing.PageOrientation.Portrait:
        case System.Printing.PageOrientation.ReversePortrait:
          return PageOrientation.Portrait;
      }

      return PageOrientation.Auto;
    }

    /// <summary>
    /// Calculates the printable area by substracting the damped area and the rest of the paper from the paper size.
    /// </summary>
    /// <param name="paperSize">The paper size.</param>
    /// <param name="pageImageableArea">The page imageable area with the dead area.</param>
    /// <returns>The size in hundredth-inch, which <see cref="PaperSize"/> turns into 1/96 inch.</returns>
    private static Size CalculatePrintableArea(object paperSize, object pageImageableArea)
    {
      if (paperSize == null) return Size.Empty;

      // The printable width is the paper width minus the left origin taken twice, which treats the
      // right margin as equal to the left. The result is capped at the imageable extent and at
      // zero; origin and extent, in 1/96 inch, are turned into hundredth-inch first. For example,
      // a width of 850 with an origin of 24 (25 hundredths) gives 800, limited by the extent.
      // Null input returns Size.Empty, which IsPaperSizeValid rejects.
      if (pageImageableArea == null) return Size.Empty;

      // NOTE: All sizes in hundredth-inch, it has to be multiplied by 96 / 100.
      //       HP Universal Print Driver PCL 6 returns paper sizes in hundredth-inch
      //       Microsoft XPS Document Writer returns paper sizes in hundredth-inch
      //       Generic printer returns paper sizes in hundredth-inch

      // NOTE: The width of whole paper - width of the far left free space - width of the far right free space
      var printableWidth = ((DrawingPaperSize) paperSize).Width - ((PageImageableArea) pageImageableArea).OriginWidth.ToHundredthsOfInch() * 2d;

      // NOTE: The height of whole paper - height of the far top free space - height of the far bottom free space
      var printableHeight = ((DrawingPaperSize) paperSize).Height - ((PageImageableArea) pageImageableArea).OriginHeight.ToHundredthsOfInch() * 2d;

      // NOTE: Depending on printer Microsoft XPS Document Writer or HP Universal Print Driver PCL 6 the width, height is in 1/100 inch.

      // NOTE: Sizes are always in portrait mode. The orientation is given by current printer ticket.

      return new Size(Math.Max(0d, Math.Min(printableWidth, ((PageImageableArea) pageImageableArea).ExtentWidth.ToHundredthsOfInch())), Math.Max(0d, Math.Min(printableHeight, ((PageImageableArea) pageImageableArea).ExtentHeight.ToHundredthsOfInch())));
    }

    /// <summary>
    /// Gets the supported media page sizes by the print queue.
    /// </summary>
    /// <param name="printQueue">The print queue.</param>
    /// <returns>The media page sizes.</returns>
    private static IEnumerable<PageMediaSize> GetSupportedMediaSizes(object printQueue)
    {
      // Capabilities are read once for each queue full name and kept for the life of the process,
      // so later driver changes for the same name are not picked up.
      if (!CachedSupportedPageMediaSizes.ContainsKey(((PrintQueue) printQueue).FullName))
      {
        CachedSupportedPageMediaSizes[((PrintQueue) printQueue).FullName] = ((PrintQueue) printQueue).GetPrintCapabilities().PageMediaSizeCapability;
      }

      return CachedSupportedPageMediaSizes[((PrintQueue) printQueue).FullName];
    }

    /// <summary>
    /// Whether paper size is valid or not.
    /// </summary>
    /// <param name="paperSize">Supported paper size.</param>
    /// <returns><c>true</c> when paper size is valid.</returns>
    private static bool IsPaperSizeValid(object paperSize)
    {
      if (paperSize == null) return false;

      // Papers with a zero or negative width or height are dropped before their printable area is
      // looked at.
      if (!(((PaperSize) paperSize).Width > 0d) || !(((PaperSize) paperSize).Height > 0d)) return false;

      // NOTE: Printable area can be empty for HP Universal Print Driver PCL 6.
      var printableArea = ((PaperSize) paperSize).PrintableArea;

      // Size.Empty is checked first, so sizes whose printable area could not be worked out are
      // dropped from the list.
      return !printableArea.IsEmpty && printableArea.Width > 0d && printableArea.Height > 0d;
    }

    /// <summary>
    /// Converts to hundredth-inch where 96 pixels per inch are equals to 100 of hundredth.
    /// </summary>
    /// <param name="pixel">The one pixel.</param>
    /// <returns>The value in hundredth-inch.</returns>
    private static double ToHundredthsOfInch(this double pixel) => pixel / 0.96;

    /// <summary>
    /// Whether paper size fit to media page size.
    /// </summary>
    /// <param name="paperSize">Supported paper size.</param>
    /// <param name="pageMediaSize">The page media size.</param>
    /// <returns><c>true</c> when paper size is valid.</returns>
    /// <remarks>
    /// NOTE: We cannot compare against Microsoft XPS Document Writer and HP Universal Print Driver PCL 6 the width and length 1/1000 and 1/100 inch.
    ///       The converted value from powershell command Get-PrinterPaperSize have different value in 1/100 inch.
    ///       
    /// PS &gt; Get-PrinterPaperSize -Name "Microsoft XPS Document Writer"
    ///
    /// Name                Size              Unknown
    /// ----                ----              -------
    /// Letter              850 x 1100        False  &lt; -- 8.50in x 11.00in
    /// Legal               1008 x 1400       False
    /// A4                  826 x 1169        False
    /// Executive           725 x 1050        False  &lt; -- 7.25in x 10.50in
    /// </remarks>
    private static bool DoesPaperSizeFitToPageMediaSize(object paperSize, object pageMediaSize)
    {
      if (paperSize is null || pageMediaSize is null)
      {
        return false;
      }

      // A media size without both height and width can never match, so any entry missing either
      // dimension is skipped by the searches that call this.
      if (((PageMediaSize) pageMediaSize).Height.HasValue)
      {
        if (((PageMediaSize) pageMediaSize).Width.HasValue)
        {
          var widthDelta = Math.Abs(((PageMediaSize) pageMediaSize).Width.Value - ((PaperSize) paperSize).Width);

          var heightDelta = Math.Abs(((PageMediaSize) pageMediaSize).Height.Value - ((PaperSize) paperSize).Height);

          var absoluteDelta = Math.Max(widthDelta, heightDelta);

          // Dividing by the media dimensions keeps the relative delta against the printer's own
          // size, so one paper is tested the same way against every candidate.
          var relativeWidthDelta = widthDelta / ((PageMediaSize) pageMediaSize).Width.Value;

          var relativeHeightDelta = heightDelta / ((PageMediaSize) pageMediaSize).Height.Value;

          var relativeDelta = Math.Max(relativeWidthDelta, relativeHeightDelta);

          // Tolerance is 10 * 96 / 100 = 9.6 units absolute and under 1 % relative, and both must
          // hold. A driver Letter of 816 x 1056 against a paper of 818 x 1056 gives deltas of 2
          // and 0.0025, so it matches; a difference of 11 does not.
          return absoluteDelta < 10 * 96 / 100d && relativeDelta < 0.01;
        }
      }

      return false;
    }
  }
}
