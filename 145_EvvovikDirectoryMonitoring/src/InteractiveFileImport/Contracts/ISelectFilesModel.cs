using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    /// <summary>
    /// Called by the select files view model and by the import device adapter.
    /// </summary>
    public interface ISelectFilesModel
    {
        string GetFileImportFilter();
        void OpenDialog();
        void CancelDialog();
        void StartImport(IEnumerable<string> selectedItems);
    }
}
