/*
 * Builds a settings section in the shell's settings manager from a section configuration, then
 * adds one category to it for each configured category. Each category's content is wrapped
 * together with the settings gateway. That content is placed in the station slot or the user slot
 * according to the category's scope.
 */
using System;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.Settings
{
    internal class SettingsRegistrar : ISettingsRegistrar
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ISettingsGateway _settingsGateway;

        public SettingsRegistrar(ISettingsManager settingsManager, ISettingsGateway settingsGateway)
        {
            _settingsManager = settingsManager;
            _settingsGateway = settingsGateway;
        }

        public void Register(SettingsSectionConfiguration settingsSectionConfiguration)
        {
            // The configuration is checked before any of its members are read.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(settingsSectionConfiguration, () => settingsSectionConfiguration);

            // The "D" format gives the key as hyphenated hex digit groups. The display name fills
            // both text arguments. The icon key must parse as a URI, otherwise the Uri constructor
            // throws before the section is created.
            var settingsSection = _settingsManager.CreateSection(
                settingsSectionConfiguration.Key.ToString("D"),
                settingsSectionConfiguration.DisplayName,
                settingsSectionConfiguration.DisplayName,
                new Uri(settingsSectionConfiguration.IconResourceKey),
                settingsSectionConfiguration.OrderHint);

            foreach (var category in settingsSectionConfiguration.Categories)
            {
                IContent content = new WrappingSettingsContent(_settingsGateway, category);
                // A scope other than Station or User leaves both content slots null, so the
                // category is added without content.
                settingsSection.AddCategory(
                    category.SettingsKey,
                    category.DisplayName,
                    category.OrderHint,
                    category.Scope == SettingsScope.Station ? content : null,
                    category.Scope == SettingsScope.User ? content : null,
                    null,
                    false);
            }
        }
    }
}
