/*
 * Thin view model that forwards the view's file choice or cancel to ISelectFilesModel; Model must
 * be set before any member is used.
 */
using System.Collections.Generic;
using VelnoLin.Presentation.Common;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public class SelectFilesViewModel : ViewModelBase, ISelectFilesViewModel
    {
        public ISelectFilesModel Model { get; set; }
        /// <summary>
        /// Recomputed from the importers on every read.
        /// </summary>
        public string FileImportFilter { get { return Model.GetFileImportFilter(); } }

        public void SelectFiles(List<string> files)
        {
            Model.StartImport(files);
        }

        public void CancelDialog()
        {
            Model.CancelDialog();
        }
    }
}
