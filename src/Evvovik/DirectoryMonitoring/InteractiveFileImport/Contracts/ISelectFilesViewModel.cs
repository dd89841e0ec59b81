/*
 * View model contract for a file selection dialog: it exposes the import filter, takes the chosen
 * files or cancels.
 */
using System.Collections.Generic;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface ISelectFilesViewModel : IViewModel<ISelectFilesModel>
    {
        string FileImportFilter { get; }

        void SelectFiles(List<string> files);

        void CancelDialog();
    }
}
