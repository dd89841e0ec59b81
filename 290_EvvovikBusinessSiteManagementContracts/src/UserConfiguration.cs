using System.Collections.Generic;

namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The users as the user settings page edits them, one item a user.
    /// </summary>
    public class UserConfiguration
    {
        public List<UserConfigurationItem> UserConfigurationItems { get; } = new List<UserConfigurationItem>();
    }
}
