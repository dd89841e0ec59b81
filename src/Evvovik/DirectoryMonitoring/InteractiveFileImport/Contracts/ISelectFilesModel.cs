using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// Drives the file-selection dialog for an import.
    /// Called by the select files view model and by the import device adapter.
    /// </summary>
    public interface ISelectFilesModel
    {
        string GetFileImportFilter();

        void OpenDialog();

        void CancelDialog();

        /// <summary>
        /// Imports the files the user picked.
        /// </summary>
        void StartImport(IEnumerable<string> selectedItems);
    }
}
