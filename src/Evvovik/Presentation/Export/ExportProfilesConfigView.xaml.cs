/*
 * WPF user control that keeps its view model in DataContext, so the XAML bindings resolve against
 * whatever model is assigned through ViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Evvovik.Presentation.Export.Contracts;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    /// Interaction logic for ExportProfilesConfigView.xaml
    /// </summary>
    public partial class ExportProfilesConfigView : UserControl , IExportProfilesConfigView
    {
        public IExportProfilesConfigViewModel ViewModel
        {
            // Returns null when DataContext is unset or holds another type, because "as" does not
            // throw.
            get { return this.DataContext as IExportProfilesConfigViewModel; }
            set { this.DataContext = value; }
        }

        public ExportProfilesConfigView()
        {
            InitializeComponent();
        }
    }
}
