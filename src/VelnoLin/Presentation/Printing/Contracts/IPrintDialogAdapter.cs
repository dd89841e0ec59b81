using System.Printing;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Adapter interface that provides access to the WPF PrintDialog.
    /// </summary>
    public interface IPrintDialogAdapter
    {
        /// <summary>
        /// Used to manage what printer the print dialog is using.
        /// </summary>
        PrintQueue PrintQueue { get; set; }

        /// <summary>
        /// Allows for configuration of the print jobs print ticket.
        /// </summary>
        PrintTicket PrintTicket { get; set; }

        /// <summary>
        /// Shows the print dialog.
        /// </summary>
        /// <remarks>
        /// Considered "success" if either Ok button or print button pressed on the print dialog.
        /// </remarks>
        /// <returns>
        /// true if success, false if canceled, null if out of paper or other printer error.
        /// </returns>
        bool? ShowDialog();
    }
}
