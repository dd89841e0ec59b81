/*
 * Adds one settings category to a given section and lets callers hide it and show it again. The
 * constructor calls Show, so the category is visible at once. IsVisible needs both a held category
 * and the section still listing it. So Hide and Show each do nothing when the category is already
 * in the wanted state, and Show adds it again if the section dropped it.
 */
using System;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    internal class SettingsCategoryController : ISettingsCategoryController
    {
        private readonly ISection _section;
        private readonly SettingsCategoryConfiguration _categoryConfig;
        private ICategory _category;
        private readonly ISettingsExplorerController _settingsExplorerController;

        public SettingsCategoryController(ISettingsExplorerController settingsExplorerController, ISection section, SettingsCategoryConfiguration categoryConfig)
        {
            _section = section;
            _categoryConfig = categoryConfig;
            _settingsExplorerController = settingsExplorerController;
            Show();
        }

        public bool IsVisible
        {
            get
            {
                return _category != null && _section.Categories.Contains(_category);
            }
        }

        public void Hide()
        {
            if (!IsVisible)
            {
                return;
            }

            _section.RemoveCategory(_category);
            _category = null;
        }

        public void Show()
        {
            if (IsVisible)
            {
                return;
            }
            WrappingSettingsContent content = new WrappingSettingsContent(_settingsExplorerController, _categoryConfig);
            // A new WrappingSettingsContent goes in as station content for station scope and as
            // global content for global scope, with null in the other slot. Any other scope leaves
            // both slots null.
            _category = _section.AddCategory("TODO: key", _categoryConfig.DisplayName, _categoryConfig.OrderHint, _categoryConfig.Scope == SettingsScope.Station ? content : null, _categoryConfig.Scope == SettingsScope.Global ? content : null, null, true);
        }
    }
}
