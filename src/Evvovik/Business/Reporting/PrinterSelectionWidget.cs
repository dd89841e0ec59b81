/*
 * Exposes the printers of a print media model and its current selection to a widget, reading and
 * writing through the bound model. Editing and the printer properties dialog are offered only when
 * a printer is selected and the printer list is not empty.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    public class PrinterSelectionWidget : WidgetModelBase<IPrintMediaModel>, IPrinterSelectionWidget
    {
        #region Constructors and Destructors

        public PrinterSelectionWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_PrinterSelection, category)
        {
        }

        #endregion

        #region Public Properties

        public IEnumerable<IPrinter> AvailablePrinters
        {
            get
            {
                // A null context yields an empty sequence rather than null, so bindings can
                // enumerate it safely in either state.
                if (Context == null)
                    return Enumerable.Empty<IPrinter>();

                return Context.AvailablePrinters;
            }
        }

        public IPrinter SelectedPrinter
        {
            get
            {
                return Context.GetValueOrDefault(i => i.SelectedPrinter);
            }
            set
            {
                Context.InvokeOnInstanceIfNotNull(i => i.SelectedPrinter = value);
            }
        }

        public bool IsModifiable
        {
            get
            {
                return Context.GetValueOrDefault(i => i.SelectedPrinter != null && i.AvailablePrinters.IsNotNullOrEmpty()) ? true : false;
            }
        }

        #endregion

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IPrintMediaModel context)
        {
            return context != null;
        }

        #region Printer Settings


        /// <summary>
        /// Same test as IsModifiable plus a non-null context; OpenPrinterPropertyDialog below does
        /// no checks of its own and calls the context directly.
        /// </summary>
        public bool CanOpenPrinterPropertyDialog()
        {
            return IsReadyForContext(Context) && Context.SelectedPrinter != null && Context.AvailablePrinters.IsNotNullOrEmpty();
        }

        public void OpenPrinterPropertyDialog()
        {   
                Context.OpenPrinterProperties();
        }

        #endregion
    }
}
