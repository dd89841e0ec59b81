using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// One user on the user settings page: the user model and whether it is the site's default user.
    /// </summary>
    public class UserConfigurationItem
    {
        public IUserModel FenterixUser { get; private set; }

        public bool IsDefault { get; set; }

        public void AttachUserModel(IUserModel userModel)
        {
            FenterixUser = userModel;
        }
    }
}
