using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// Interaction logic for SiteSettingsConfigView.xaml
    /// </summary>
    public partial class SiteSettingsConfigView : UserControl, ISiteSettingsConfigView
    {
        public SiteSettingsConfigView()
        {
            InitializeComponent();
        }

        public ISiteSettingsConfigViewModel ViewModel
        {
            get { return DataContext as ISiteSettingsConfigViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// An edit of the site's details marks the page modified, so that the settings save it.
        /// </summary>
        private void OnEdited(object sender, DataTransferEventArgs e)
        {
            ViewModel.Model.Content.IsModified = true;
        }
    }
}
