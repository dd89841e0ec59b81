/*
 * WPF control for the import list. Its view model is its DataContext, it sends the data grid
 * selection to the view model, and it disposes the view model when the layout unregisters the
 * view.
 */
using System;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    public partial class ImportView : UserControl, IImportView
    {
        public ImportView()
        {
            InitializeComponent();
        }

        public IImportViewModel ViewModel
        {
            // Returns null when the DataContext is not an IImportViewModel.
            get => DataContext as IImportViewModel;
            set => DataContext = value;
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the grid's SelectedItems list object itself, not a copy made at this moment.
            ViewModel.SelectedMediaItems = ((DataGrid)sender).SelectedItems;
        }

        public void OnRegistered()
        {
        }

        /// <summary>
        /// Only view models that implement IDisposable are disposed; any other kind is left as it
        /// is.
        /// </summary>
        public void OnUnregistered()
        {
            (ViewModel as IDisposable)?.Dispose();
        }
    }
}
