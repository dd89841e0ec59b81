/*
 * A WPF user control whose only behavior is disposing its media import item view model when the
 * shell unregisters it.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.ImportModule.MediaImport;

namespace Evvovik.ImportModule
{
    public partial class ImportItemDetails : UserControl, IRegistrationAware
    {
        public ImportItemDetails()
        {
            InitializeComponent();
        }

        public void OnRegistered()
        {
        }

        public void OnUnregistered(bool saveConfiguration)
        {
            // A data context of any other type gives null here, and the null-conditional call then
            // skips disposal.
            var mediaImportItemViewModel = DataContext as MediaImportItemViewModel;
            mediaImportItemViewModel?.Dispose();
        }
    }
}
