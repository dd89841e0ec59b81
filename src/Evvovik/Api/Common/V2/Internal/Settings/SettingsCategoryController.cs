/*
 * Keeps one settings category present or absent in a shell settings section, building the
 * category's content from its configuration each time it is shown. The constructor shows the
 * category at once. Hide and Show then toggle it, and each does nothing when the category is
 * already in the wanted state.
 */
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using System;
using System.ComponentModel;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class SettingsCategoryController : ISettingsCategoryController
    {
        private readonly ISection _section;
        private readonly SettingsCategoryConfiguration _categoryConfig;
        private readonly ISettingsExplorerController _settingsExplorerController;
        private ICategory _category;
        
        public SettingsCategoryController(ISettingsExplorerController settingsExplorerController, ISection section, SettingsCategoryConfiguration categoryConfig)
        {
            _section = section;
            _categoryConfig = categoryConfig;
            _settingsExplorerController = settingsExplorerController;
            
            Show();
        }

        /// <summary>
        /// Checked against the section's own list, so a category removed there by other code reads
        /// as hidden even while _category still holds it.
        /// </summary>
        public bool IsVisible => _category != null && _section.Categories.Contains(_category);

        public void Hide()
        {
            if (!IsVisible) return;

            _section.RemoveCategory(_category);
            // Cleared so that a later Show builds a fresh wrapper instead of reusing the removed
            // category.
            _category = null;
        }

        public void Show()
        {
            if (IsVisible) return;

            var content = new WrappingSettingsContent(_settingsExplorerController, _categoryConfig);
            // Station scope puts the content in the first content slot and Global in the second.
            // Any other scope leaves both slots null.
            _category = _section.AddCategory("TODO: key",
                _categoryConfig.DisplayName,
                _categoryConfig.OrderHint,
                _categoryConfig.Scope == SettingsScope.Station ? content : null,
                _categoryConfig.Scope == SettingsScope.Global ? content : null,
                null,
                true);

        }
    }
}
