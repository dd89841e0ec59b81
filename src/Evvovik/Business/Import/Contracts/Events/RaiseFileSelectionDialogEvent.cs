using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published to open the file dialog of the import.
    /// </summary>
    public class RaiseFileSelectionDialogEvent : FenterixEvent<RaiseFileSelectionDialogEventArgs>
    {
    }

    public class RaiseFileSelectionDialogEventArgs
    {
        /// <param name="alreadyOpenedFiles">The number of files already in the import list.</param>
        /// <param name="previousView">The view to return to when the dialog is cancelled; null for none.</param>
        public RaiseFileSelectionDialogEventArgs(int alreadyOpenedFiles, LayoutableView previousView)
        {
            AlreadyOpenedFiles = alreadyOpenedFiles;
            PreviousView = previousView;
        }

        public int AlreadyOpenedFiles { get; }

        public LayoutableView PreviousView { get; }
    }
}
