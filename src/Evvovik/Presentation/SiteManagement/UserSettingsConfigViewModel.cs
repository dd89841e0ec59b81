using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// The user page of the settings: the user of the model's list that the view edits, and the users added to and removed
    /// from that list, which the page's save stores.
    /// </summary>
    public class UserSettingsConfigViewModel : ViewModelBase<IUserSettingsConfigModel>, IUserSettingsConfigViewModel
    {
        private UserConfigurationItem _selectedUser;

        public UserSettingsConfigViewModel(IUserManager userManager)
        {
            AddUserCommand = new FenterixUICommand(() =>
            {
                var user = new UserConfigurationItem();
                // A stored user needs a role, which the page does not edit: a new user is an active doctor.
                var userModel = userManager.CreateUserModel();
                userModel.Roles = new[] { RoleNames.Doctor };
                userModel.IsActive = true;
                user.AttachUserModel(userModel);
                Model.AddUserConfigurationItem(user);
                Model.Content.IsModified = true;
                SelectedUser = user;
            });
            RemoveUserCommand = new FenterixUICommand(() =>
            {
                Model.RemoveUserConfigurationItem(SelectedUser);
                Model.Content.IsModified = true;
                SelectedUser = null;
            }, () => SelectedUser != null);
        }

        public UserConfigurationItem SelectedUser
        {
            get { return _selectedUser; }
            set { CompareSetRaiseProperty(ref _selectedUser, value, () => SelectedUser, () => RemoveUserCommand.RaiseCanExecuteChanged()); }
        }

        public IFenterixUICommand AddUserCommand { get; }

        public IFenterixUICommand RemoveUserCommand { get; }
    }
}
