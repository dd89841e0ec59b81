using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// The list of the interactive import: the items gathered from the added files, imported (the selected ones, or all)
    /// with the model's default options, or dropped.
    /// </summary>
    public class ImportViewModel : ViewModelBase<IImportModel>, IImportViewModel
    {
        private IList _selectedMediaItems;

        public ImportViewModel(IFenterixEventAggregator eventAggregator)
        {
            MediaImportItems = new ObservableCollection<IMediaImportItem>();
            eventAggregator.GetEvent<UpdateImportItemsEvent>().Subscribe(AddItems, FenterixThreadOption.UIThread);
            ImportCommand = new FenterixUICommand(Import);
            CancelCommand = new FenterixUICommand(() => Model.CancelItemSelection());
        }

        public ObservableCollection<IMediaImportItem> MediaImportItems { get; }

        public IList SelectedMediaItems
        {
            get { return _selectedMediaItems; }
            set { CompareSetRaiseProperty(ref _selectedMediaItems, value, () => SelectedMediaItems); }
        }

        public ICommand ImportCommand { get; }

        public ICommand CancelCommand { get; }

        private void AddItems(IList<IMediaImportItem> items)
        {
            foreach (var item in items)
            {
                MediaImportItems.Add(item);
            }
        }

        private void Import()
        {
            if (!Model.CanImport)
            {
                return;
            }

            var selected = SelectedMediaItems?.OfType<IMediaImportItem>().ToList();
            var items = selected != null && selected.Any() ? selected : MediaImportItems.ToList();
            Model.ConfirmImport(items, Model.DeleteFilesDefault, Model.ImportDuplicatesDefault);
            MediaImportItems.Clear();
        }
    }
}
