/*
 * Sets up the site-management settings in three lifecycle steps. Pre-initialization creates the
 * general settings section and keeps it in _generalSection. Initialization registers the three
 * settings models as singletons and passes that section straight into the site and user model
 * constructors, so it must follow pre-initialization. It also registers the views and view models
 * that those models build through the layout manager. Start-up then resolves each model, and their
 * constructors add the categories to the settings UI.
 */
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Business.SiteManagement
{
    [FenterixModule(ModuleName = "Business.SiteManagement")]
    public class SiteManagementModule : FenterixModuleBase
    {
        /// <summary>
        /// Shared by the site and user models through their injection constructors; the language
        /// model asks ISettingsManager for a section itself.
        /// </summary>
        private ISection _generalSection;

        public override void OnPreInitialization(IFenterixContainer container)
        {
            var settingsManager = container.Resolve<ISettingsManager>();
            _generalSection = settingsManager.CreateSection(
                "UiWorkspaceSelect_General",
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
                new System.Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconSettings.png"),
                1);
            // The settings manager is needed only to create the section, and it is handed back to
            // the container once the section exists.
            container.Teardown(settingsManager);
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            // The injection constructor lists arguments in the order of SiteSettingsConfigModel's
            // constructor: the section instance is passed as is and the listed types are resolved
            // from the container. If that constructor's signature changes, this list must change
            // with it.
            container.RegisterSingletonInstance<ISiteSettingsConfigModel, SiteSettingsConfigModel>(
                new FenterixInjectionConstructor(_generalSection, typeof(ILayoutManager), typeof(ISiteManager), typeof(IFenterixEventAggregator)));
            // Same pattern with the extra IUserManager argument, matching
            // UserSettingsConfigModel's five-parameter constructor.
            container.RegisterSingletonInstance<IUserSettingsConfigModel, UserSettingsConfigModel>(
                new FenterixInjectionConstructor(_generalSection, typeof(ILayoutManager), typeof(ISiteManager), typeof(VelnoLin.Business.UserManagement.Contracts.IUserManager), typeof(IFenterixEventAggregator)));
            // No explicit constructor is given, so the container supplies all of
            // LanguageSettingsConfigModel's parameters.
            container.RegisterSingletonInstance<ILanguageSettingsConfigModel, LanguageSettingsConfigModel>();
            container.Register<ISiteSettingsConfigView, SiteSettingsConfigView>();
            container.Register<ISiteSettingsConfigViewModel, SiteSettingsConfigViewModel>();
            container.Register<ILanguageSettingsConfigView, LanguageSettingsConfigView>();
            container.Register<ILanguageSettingsConfigViewModel, LanguageSettingsConfigViewModel>();
            container.Register<IUserSettingsConfigView, UserSettingsConfigView>();
            container.Register<IUserSettingsConfigViewModel, UserSettingsConfigViewModel>();
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // Resolving builds the singletons; their categories are added only when each
            // constructor runs.
            container.Resolve<ILanguageSettingsConfigModel>();
            container.Resolve<ISiteSettingsConfigModel>();
            container.Resolve<IUserSettingsConfigModel>();
        }
    }
}
