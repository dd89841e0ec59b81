/*
 * Backs the interactive file-selection dialog for an import. The constructor creates the selection
 * view through the layout manager, with this object as its model. OpenDialog registers that view,
 * whose Loaded handler launches the file dialog, and the outcome comes back here as StartImport or
 * CancelDialog. Drag and drop onto the import list is off while the dialog is open and is switched
 * back on by either exit.
 */
using System.Linq;
using Evvovik.Business.Import.Utils;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public class SelectFilesModel : ISelectFilesModel
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IImportModel _importModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly LayoutableView _selectFilesView;

        public SelectFilesModel(ILayoutManager layoutManager, IWorkflowManager workflowManager, IImportModel importModel, IImporterExporterLocator importerExporterLocator)
        {
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _importModel = importModel;
            _importerExporterLocator = importerExporterLocator;
            // The view is built once here and is registered again on every OpenDialog call.
            _selectFilesView = _layoutManager.CreateLayoutableView<ISelectFilesView, ISelectFilesViewModel, ISelectFilesModel>(ContextCategory.Presentation, this);
            _selectFilesView.RegisterContextHelp(Help.HelpFilename, global::Evvovik.ImportModule.Resources.Properties.Resources.HelpTitle);
        }

        public string GetFileImportFilter()
        {
            // Example: importers reporting .bmp and .png give the patterns ".bmp|*.bmp" and
            // ".png|*.png". Distinct drops a pattern that several importers report.
            var searchPatterns = _importerExporterLocator.Importers
                .SelectMany(it => it.GetSupportedFileExtensions())
                .Select(fileExtension => string.Format("{0}|*{0}", fileExtension))
                .Distinct().ToArray();
            // Aggregate has no seed, so it throws if no importer reports an extension. With the
            // example it yields "*.bmp;*.png".
            var customFilterContent = searchPatterns.Select(it => it.Split('|')[1]).
                Aggregate((left, right) => left + ";" + right); 
            var filter = string.Join("|", searchPatterns);
            // For the example the result is the AllImportableFileTypes label, then "*.bmp;*.png",
            // then ".bmp|*.bmp|.png|*.png". That makes one combined entry followed by one entry
            // per extension.
            return string.Format("{0}|{1}|{2}", Resources.AllImportableFileTypes, customFilterContent, filter);
        }

        public void OpenDialog()
        {
            _importModel.CanDragDropToList = false;
            _layoutManager.RegisterView(_selectFilesView);
        }

        public void CancelDialog()
        {
            _importModel.CanDragDropToList = true;
            _layoutManager.TryUnregisterView(_selectFilesView);

            // After a cancel the workflow returns to device selection, but only when the workflow
            // manager allows that step.
            if (_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
            }
        }

        public void StartImport(System.Collections.Generic.IEnumerable<string> selectedItems)
        {
            // File paths become stream providers through BuildStreamProviders before the import
            // model receives them.
            _importModel.AddItems(selectedItems.BuildStreamProviders());
            _importModel.CanDragDropToList = true;
        }
    }
}
