namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Adapter interface that provides access to the native Windows printer properties dialog.
    /// </summary>
    public interface IPrinterPropertiesDialogAdapter
    {
        /// <summary>
        /// Shows the native Windows printer properties dialog.
        /// </summary>
        /// <returns>True if changes were saved, false if changes were not, null if an error occurred.</returns>
        /// <param name="printer">The printer to configure through the dialog.</param>
        bool? ShowDialog(IPrinter printer);
    }
}
