/*
 * Registers a language category in the general settings section and, when that category is saved,
 * writes the chosen UI culture's LCID under the current user's registry hive. The view factory in
 * the constructor's Content sets SelectedUserLanguage to the current UI culture each time the view
 * is built, and the save callback then persists whatever SelectedUserLanguage holds at that
 * moment. A FenterixWriteException from the write is logged and shown through the confirm-message
 * controller instead of being rethrown.
 */
using System.Globalization;

using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;

using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.SiteManagement.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    public class LanguageSettingsConfigModel : ILanguageSettingsConfigModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IConfirmMessageController _confirmMessageController;

        private readonly ILogger _logger;

        public LanguageSettingsConfigModel(
            ILayoutManager layoutManager, 
            ISettingsManager settingsManager,
            IConfirmMessageController confirmMessageController,
            ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _confirmMessageController = confirmMessageController;
            _layoutManager = layoutManager;

            // Uses the same key, titles and order value 1 as the general section created in
            // SiteManagementModule, but with a different icon path.
            var uiSettingsSection = settingsManager.CreateSection(
                "UiWorkspaceSelect_General",
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                new System.Uri(@"pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconSettings.png"),
                1);

            // Content takes a view factory, a save callback and a third callback; the other
            // settings models use the third one to reload, and here it does nothing.
            Content = new Content(
                () => CreateLayoutableView(_layoutManager),
                (settings) =>
                {
                    TrySaveCurrentCulture();
                    return;
                },
                (_) => { });

            // Order value 5 is lower than the site (10) and user (30) categories.
            uiSettingsSection.AddCategory(
                "LanguageCategory",
                Resources.Language,
                5,
                Content);
        }

        public IContent Content { get; set; }

        public CultureInfo SelectedUserLanguage { get; set; }

        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            var view = layoutManager.CreateLayoutableView<ILanguageSettingsConfigView, ILanguageSettingsConfigViewModel, ILanguageSettingsConfigModel>(
                ContextCategory.SettingsConfig, this);
            
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty);
            
            // Building a new view resets the selection to the current UI culture, so an unsaved
            // choice from an earlier view instance is dropped.
            SelectedUserLanguage = CultureInfo.CurrentUICulture;
            
            return view.View;
        }

        private void TrySaveCurrentCulture()
        {
            try
            {
                // The LCID is stored as a DWORD, so en-US is written as 1033; Registry.SetValue
                // creates the key path if it does not exist.
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\Evvovik\\SIDEXIS4\\Localize", "LCID", SelectedUserLanguage.LCID, Microsoft.Win32.RegistryValueKind.DWord);
                _logger.Info($"UserCulture '{SelectedUserLanguage}' saved.");
            }
            catch (FenterixWriteException e)
            {
                // Only FenterixWriteException is handled here, and any other exception propagates
                // to whatever invoked the save callback.
                _logger.Error($"Error saving UserCulture {SelectedUserLanguage}.", e);
                _confirmMessageController.Show(new ConfirmMessage(Resources.ErrorSavingLanguageSetting, null));
            }
        }
    }
}
