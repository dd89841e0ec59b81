/*
 * Registers settings sections with the settings manager and attaches categories to sections that
 * already exist. Each category is returned as a controller that has already made it visible.
 */
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using System;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    internal class SettingsRegistrar : ISettingsRegistrar
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ISettingsExplorerController _settingsExplorerController;

        public SettingsRegistrar(ISettingsManager settingsManager, ISettingsExplorerController settingsExplorerController)
        {
            _settingsManager = settingsManager;
            _settingsExplorerController = settingsExplorerController;
        }

        public void Register(SettingsSectionConfiguration settingsSectionConfiguration)
        {
            // DisplayName is passed as both the second and the third argument. IconResourceKey
            // must be an absolute URI string, because new Uri throws UriFormatException for a
            // relative one.
            _settingsManager.CreateSection(settingsSectionConfiguration.Key, settingsSectionConfiguration.DisplayName, settingsSectionConfiguration.DisplayName, new Uri(settingsSectionConfiguration.IconResourceKey), settingsSectionConfiguration.OrderHint);
        }

        public ISettingsCategoryController Register(string sectionKey, SettingsCategoryConfiguration categoryConfig)
        {
            // Finds the section by the key that was given to the other Register overload.
            var section = _settingsManager.GetSection(sectionKey);
            return new SettingsCategoryController(_settingsExplorerController, section, categoryConfig);
        }
    }
}
