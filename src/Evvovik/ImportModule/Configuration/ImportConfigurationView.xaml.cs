/*
 * Settings page control whose bindings resolve against the import configuration view model, set as
 * DataContext after the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.ImportModule.Configuration
{
    /// <summary>
    /// Interaction logic for ImportConfigurationView.xaml
    /// </summary>
    public partial class ImportConfigurationView : UserControl
    {
        public ImportConfigurationView(ImportConfigurationViewModel dataContext)
        {
            InitializeComponent();
            this.DataContext = dataContext;
        }
    }
}
