/*
 * Wraps a WPF PrintDialog behind IPrintDialogAdapter and forwards the queue, the ticket and
 * ShowDialog to it unchanged.
 */
using System.Printing;
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
    public sealed class PrintDialogAdapter : IPrintDialogAdapter
    {
        private readonly PrintDialog _printDialog;

        internal PrintDialogAdapter(PrintDialog printDialog)
        {
            Assertion.NotNull(printDialog, () => printDialog);
            _printDialog = printDialog;
            // Runs in the constructor, so PrintQueue already holds the local default queue before
            // ShowDialog is called. A caller can still replace it through the setter.
            _printDialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
        }

        public PrintQueue PrintQueue
        {
            get => _printDialog.PrintQueue;
            set => _printDialog.PrintQueue = value;
        }

        public PrintTicket PrintTicket
        {
            get => _printDialog.PrintTicket;
            set => _printDialog.PrintTicket = value;
        }

        public bool? ShowDialog()
        {
            return _printDialog.ShowDialog();
        }
    }
}
