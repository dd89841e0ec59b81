using VelnoLin.Presentation.Common;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// The user page of the settings: the user of the model's list that the view edits.
    /// </summary>
    public class UserSettingsConfigViewModel : ViewModelBase<IUserSettingsConfigModel>, IUserSettingsConfigViewModel
    {
        private UserConfigurationItem _selectedUser;

        public UserConfigurationItem SelectedUser
        {
            get { return _selectedUser; }
            set { CompareSetRaiseProperty(ref _selectedUser, value, () => SelectedUser); }
        }
    }
}
