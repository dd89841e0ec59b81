using System.Collections.ObjectModel;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The users as the user settings page edits them, one item a user; the page's list shows the users added and removed.
    /// </summary>
    public class UserConfiguration
    {
        public ObservableCollection<UserConfigurationItem> UserConfigurationItems { get; } = new ObservableCollection<UserConfigurationItem>();
    }
}
