/*
 * Code-behind for the file-selection control. Its DataContext is the view model, and on load it
 * opens the file dialog with the view model's filter and reports the result back.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// Interaction logic for SelectFilesView.xaml
    /// </summary>
    public partial class SelectFilesView : UserControl, ISelectFilesView
    {
        public SelectFilesView()
        {
            InitializeComponent();
        }

        public ISelectFilesViewModel ViewModel
        {
            get
            {
                return DataContext as ISelectFilesViewModel;
            }
            set { DataContext = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _openFileControl.Filter = ViewModel.FileImportFilter; 
            // Launch reports its outcome through the callback. Only a result equal to true imports
            // the chosen FileNames; any other result cancels the dialog through the view model.
            _openFileControl.Launch(success =>
            {
                if (success == true)
                    ViewModel.SelectFiles(_openFileControl.FileNames);
                else
                {
                    ViewModel.CancelDialog();
                }
            });
        }
    }
}
