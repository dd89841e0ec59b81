using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// Interaction logic for UserSettingsConfigView.xaml
    /// </summary>
    public partial class UserSettingsConfigView : UserControl, IUserSettingsConfigView
    {
        public UserSettingsConfigView()
        {
            InitializeComponent();
        }

        public IUserSettingsConfigViewModel ViewModel
        {
            get { return DataContext as IUserSettingsConfigViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// An edit of the selected user marks the page modified, so that the settings save it.
        /// </summary>
        private void OnEdited(object sender, DataTransferEventArgs e)
        {
            ViewModel.Model.Content.IsModified = true;
        }
    }
}
