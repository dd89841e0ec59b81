using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The settings page of the users: the model of its view.
    /// </summary>
    public interface IUserSettingsConfigModel
    {
        IContent Content { get; set; }

        UserConfiguration UserConfigurationOptions { get; }

        void AddUserConfigurationItem(UserConfigurationItem item);

        /// <summary>
        /// The user leaves the list, and storage with the next save.
        /// </summary>
        void RemoveUserConfigurationItem(UserConfigurationItem item);
    }
}
