/*
 * Registers settings sections and categories with the shell's settings manager. The section
 * overload creates a section from its configuration. The category overload looks up an existing
 * section by key and returns a controller that adds the category at once, so it relies on that key
 * resolving to a section.
 */
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using System;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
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
            // The display name fills both name arguments of CreateSection. The icon resource key
            // must be an absolute URI string, because the Uri constructor throws on a relative or
            // malformed one.
            _settingsManager.CreateSection(settingsSectionConfiguration.Key, settingsSectionConfiguration.DisplayName,
                settingsSectionConfiguration.DisplayName,
                new Uri(settingsSectionConfiguration.IconResourceKey),
                settingsSectionConfiguration.OrderHint);
        }

        public ISettingsCategoryController Register(string sectionKey, SettingsCategoryConfiguration categoryConfig)
        {
            var section = _settingsManager.GetSection(sectionKey);
            // Constructing the controller already adds the category, so the caller receives it
            // visible and uses Hide and Show afterwards.
            return new SettingsCategoryController(_settingsExplorerController, section, categoryConfig);
        }
    }
}
