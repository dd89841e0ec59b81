using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Configuration;

namespace Evvovik.ImportModule.SelectFiles
{
    /// <summary>
    /// The file dialog of the import: it offers the files that the importers read and hands the chosen ones on as a
    /// start-import request. Dropping files is blocked while the dialog is open.
    /// </summary>
    public class SelectFilesModel : ISelectFilesModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly IFenterixEventAggregator _eventAggregator;

        public SelectFilesModel(ILayoutManager layoutManager, IImporterExporterLocator importerExporterLocator, IFenterixEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _importerExporterLocator = importerExporterLocator;
            _eventAggregator = eventAggregator;
        }

        public int NrOfAlreadyOpenedFiles { get; set; }

        public LayoutableView PreservedWorkspace { get; private set; }

        public void OpenDialog(LayoutableView previousView = null)
        {
            PreservedWorkspace = previousView ?? _layoutManager.CurrentWorkspace;
            _eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>().Publish(false);

            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                CheckFileExists = true,
                Title = Resources.Properties.Resources.FileImportTitle,
                Filter = GetFileImportFilter()
            };

            if (dialog.ShowDialog(Application.Current?.MainWindow) == true)
            {
                StartImport(dialog.FileNames.ToList());
            }
            else
            {
                CancelDialog();
            }
        }

        public void CancelDialog()
        {
            _eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>().Publish(true);
        }

        /// <summary>
        /// The files already in the import list count towards the maximum of one import; a selection beyond it is
        /// refused with a message.
        /// </summary>
        public void StartImport(List<string> selectedItems)
        {
            _eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>().Publish(true);

            if (NrOfAlreadyOpenedFiles + selectedItems.Count > SidexisCommonConfiguration.MaximumItemsPerImportProcess)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(
                    Resources.Properties.Resources.TooManyFilesSelectedHint, Resources.Properties.Resources.TooManyFilesSelected));
                return;
            }

            _eventAggregator.GetEvent<StartImportRequestEvent>().Publish(selectedItems);
        }

        /// <summary>
        /// The combined entry of all importable extensions comes first, then one entry per extension, e.g.
        /// "All importable files|*.png;*.bmp|.png|*.png|.bmp|*.bmp".
        /// </summary>
        private string GetFileImportFilter()
        {
            var extensions = _importerExporterLocator.Importers
                .SelectMany(importer => importer.GetSupportedFileExtensions())
                .Distinct().ToList();
            var entries = extensions.Select(extension => $"{extension}|*{extension}");
            var allPatterns = string.Join(";", extensions.Select(extension => $"*{extension}"));
            return string.Join("|", new[] { $"{Resources.Properties.Resources.AllImportableFileTypes}|{allPatterns}" }.Concat(entries));
        }
    }
}
