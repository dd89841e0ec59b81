/*
 * Registers settings sections and categories; a category is registered under a section key and
 * yields an ISettingsCategoryController.
 */
namespace Evvovik.Api.Common.V1.Settings
{
    public interface ISettingsRegistrar
    {
        void Register(SettingsSectionConfiguration settingsSectionConfiguration);

        ISettingsCategoryController Register(string sectionKey, SettingsCategoryConfiguration categoryConfig);
    }
}
