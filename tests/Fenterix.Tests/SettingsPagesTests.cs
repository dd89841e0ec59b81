using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Evvovik.Business.SiteManagement;
using Evvovik.Business.SiteManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The settings pages that the modules add to the settings explorer, saved as the explorer saves a modified page.
    /// </summary>
    [Collection("SQLite data layer")]
    public class SettingsPagesTests
    {
        /// <summary>
        /// The user page's model, saved as the settings explorer saves it, over the user manager of the database that the
        /// programs create (<see cref="DataLayerSqliteTests"/>): the administrator that the database seeds, renamed on the
        /// page, is stored. The page's constructor adds it to the general section and its load reads the site model, both
        /// of which hold WPF types that Mono lacks: the model is made without them, with the services that the site
        /// management module injects, and holds the administrator as its load attaches each user (the other tests' users
        /// of that database are left off).
        /// </summary>
        [Fact]
        public void TheUserPageSavesTheSeededAdministrator()
        {
            var layer = new PatientLayer();
            var page = (UserSettingsConfigModel)FormatterServices.GetUninitializedObject(typeof(UserSettingsConfigModel));
            foreach (var (field, value) in new (string, object)[] { ("_userManager", layer.UserManager), ("_eventAggregator", layer.Events),
                ("_deletedUsers", new List<UserConfigurationItem>()) })
            {
                typeof(UserSettingsConfigModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, value);
            }

            var administrator = new UserConfigurationItem();
            administrator.AttachUserModel(layer.UserManager.GetUserModel(S4AdminUserPasswordHandler.S4AdminGuid));
            var options = new UserConfiguration();
            options.UserConfigurationItems.Add(administrator);
            typeof(UserSettingsConfigModel).GetProperty(nameof(page.UserConfigurationOptions)).SetValue(page, options);

            administrator.FenterixUser.FirstName = "Ada ";
            page.SaveConfiguration();

            Assert.Equal("Ada", new PatientLayer().UserManager.GetUserModel(S4AdminUserPasswordHandler.S4AdminGuid).FirstName);
        }
    }
}
