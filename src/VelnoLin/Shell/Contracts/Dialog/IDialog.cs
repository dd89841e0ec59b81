// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// Handle to a dialog returned by the dialog service.
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// Close the dialog,
        /// </summary>
        void Close();

        /// <summary>
        /// Show the dialog.
        /// </summary>
        void Show();
    }
}
