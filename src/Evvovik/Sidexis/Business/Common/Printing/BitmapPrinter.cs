/*
 * Prints a sequence of bitmaps as a multi-page document. Print builds a WPF FixedDocument sized to
 * the printer's page and puts each bitmap on its own white page. It then converts the document to
 * XPS through the report document creator and sends it to the print service for the given printer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using VelnoLin.Presentation.Printing.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Printing
{
  public class BitmapPrinter : IBitmapPrinter
  {
    private readonly IPrintService _printService;
    private readonly IReportXpsDocumentCreator _reportXpsDocumentCreator;

    public BitmapPrinter(IPrintService printService, IReportXpsDocumentCreator reportXpsDocumentCreator, IReportService reportService)
    {
      _printService = printService;
      _reportXpsDocumentCreator = reportXpsDocumentCreator;
    }

    public void Print(IEnumerable<BitmapSource> pages, IPrinter printer)
    {
      var displayDocument = new FixedDocument();
      // The paginator and every page below use the printer's page size, so a change there affects
      // the whole layout.
      displayDocument.DocumentPaginator.PageSize = printer.PageSize;
      foreach (var bitmapSource in pages)
      {
        // The loop adds one page per bitmap in input order. An empty sequence still yields a
        // document, just one with no pages.
        PageContent displayPageContent = new PageContent();
        FixedPage fixedPage = CreateOneFixedPage(bitmapSource, printer.PageSize);

        ((IAddChild)displayPageContent).AddChild(fixedPage);
        displayDocument.Pages.Add(displayPageContent);
      }

      // The print service takes XPS, so the fixed document is converted before printing.
      XpsDocument xpsDisplayDocument = _reportXpsDocumentCreator.CreateReport(displayDocument);

      _printService.Print(xpsDisplayDocument, printer);
    }

    private FixedPage CreateOneFixedPage(BitmapSource bitmapSource, Size pageSize)
    {
      // The white background covers the full page, so any area the image does not fill prints
      // white.
      var page = new FixedPage
      {
        Background = Brushes.White,
        Width = pageSize.Width,
        Height = pageSize.Height
      };
      
      var image = new Image
      {
        Source = bitmapSource
      };

      // Anchors the image at the page's top-left corner; no explicit size is set on it.
      FixedPage.SetLeft(image, 0);
      FixedPage.SetTop(image, 0);

      page.Children.Add(image);

      return page;
    }
  }
}
