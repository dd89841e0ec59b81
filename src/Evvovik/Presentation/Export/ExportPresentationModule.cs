/*
 * Registers the export module's types with the container and creates the output settings section.
 * It also stores default export profiles when none exist yet. Initialization then registers the
 * e-mail and raster plugins with the factory. It also adds the profiles and e-mail categories to
 * the output section, which is why that section must already exist from pre-initialization.
 * Post-initialization resolves the export model, so its constructor's change subscriptions are
 * active from startup.
 */
#region

using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Presentation.Export.EMailExport;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using Evvovik.Presentation.Export.RasterImageExport;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

#endregion

namespace Evvovik.Presentation.Export
{
    [FenterixModule(ModuleName = "Presentation.Export")]
    public class ExportPresentationModule : FenterixModuleBase
    {
        #region constants

        private readonly Uri _moduleResourceUri =
            new Uri(
                "pack://application:,,,/Evvovik.Presentation.ExportModule;component/Resources/ModuleResourceDictionary.xaml");

        #endregion

        #region FenterixModuleBase

        public override Uri ModuleResourceDictionaryUri
        {
            get { return _moduleResourceUri; }
        }

        #endregion

        #region IFenterixPresentationModule

        public override void OnPreInitialization(IFenterixContainer container)
        {
            // ExportModel is registered under each interface it implements, one for the overview
            // and one for the workflow step.
            container.RegisterSingletonInstance<IExportModel, ExportModel>();
            container.RegisterSingletonInstance<IOutputOverviewWorkflowStepContext, ExportModel>();
            container.RegisterSingletonInstance<IExportProfilesConfigModel, ExportProfilesConfigModel>();
            container.RegisterSingletonInstance<ExportPluginConfigurationProvider>();
            container.Register<IExportProfilesConfigView, ExportProfilesConfigView>();
            container.Register<IExportProfilesConfigViewModel, ExportProfilesConfigViewModel>();
            container.Register<RasterImageExportView>();
            container.Register<RasterImageExportViewModel>();
            container.Register<RasterImageExportOptionsView>();
            container.Register<RasterImageExportOptionsViewModel>();
            container.RegisterSingletonInstance<IRasterImageExportConfigModel, RasterImageExportConfigModel>();
            container.RegisterSingletonInstance<IRasterImageExportModel, RasterImageExportModel>();
            container.Register<IEMailExportModel, EMailExportModel>();
            container.Register<IEMailExportView, EMailExportView>();
            container.Register<IEMailExportViewModel, EMailExportViewModel>();
            container.Register<IEMailExportOptionsView, EMailExportOptionsView>();
            container.Register<IEMailExportOptionsViewModel, EMailExportOptionsViewModel>();
            container.Register<IEMailExportConfigView, EMailExportConfigView>();
            container.Register<IEMailExportConfigViewModel, EMailExportConfigViewModel>();
            container.RegisterSingletonInstance<IEMailExportConfigModel, EMailExportConfigModel>();

            var settingsManager = container.Resolve<ISettingsManager>();
            // Other code looks up the section by the key "UiWorkspaceSelect_Output" with
            // GetSection, both in OnInitialization and in the profiles config model's constructor.
            // So it has to be created here, before either runs.
            settingsManager.CreateSection(
                "UiWorkspaceSelect_Output",
                Evvovik.Export.Resources.Properties.Resources.SettingsSectionTitle,
                Evvovik.Export.Resources.Properties.Resources.SettingsSectionLongTitle,
                new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconOutput.png"),
                9
                );

            // A new installation holds no export profiles; the raster and e-mail config models look up their defaults.
            var configuration = container.Resolve<IFenterixCategorizedConfiguration>();
            if (!configuration.ExistsGlobalConfigurationFor<ExportProfilesConfiguration>())
            {
                configuration.StoreGlobalConfigurationFor(ExportProfilesConfiguration.CreateDefaultConfiguration());
            }

            // This is resolved only for the work done while building it, and the instance is not
            // kept. It runs after the default profiles are stored.
            container.Register<RasterImageExportConfigViewModel>();
            container.Resolve<RasterImageExportConfigViewModel>();
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            var exportPluginsFactory = container.Resolve<IExportPluginsFactory>();
            // These are the two plugins whose availability ExportModel then filters by
            // configuration.
            exportPluginsFactory.RegisterExportPlugin<EMailExportPlugin>("EMailExportPlugin");
            exportPluginsFactory.RegisterExportPlugin<RasterImageExportPlugin>("RasterImageExportPlugin");
            // Resolving the profiles config model runs its constructor, which adds the profiles
            // category to the output section and loads the stored profiles.
            container.Resolve<IExportProfilesConfigModel>();

            // The e-mail export's page: a category of the output section, as the folder export's is, whose content its
            // model holds.
            var emailExportConfigModel = (EMailExportConfigModel)container.Resolve<IEMailExportConfigModel>();
            var layoutManager = container.Resolve<ILayoutManager>();
            // The view is built only when the factory delegate runs. The save and load callbacks
            // ignore their settings argument and act on the model's own state.
            emailExportConfigModel.Content = new Content(
                () => layoutManager.CreateLayoutableView<IEMailExportConfigView, IEMailExportConfigViewModel, IEMailExportConfigModel>(ContextCategory.Datasheet, emailExportConfigModel).View,
                settings => emailExportConfigModel.SaveConfiguration(), settings => emailExportConfigModel.LoadConfiguration());
            container.Resolve<ISettingsManager>().GetSection("UiWorkspaceSelect_Output")
                .AddCategory("EMailExportCategory", Resources.EMailExportHeading, 60, emailExportConfigModel.Content);
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            // Resolving here forces ExportModel to be built, which attaches its listeners before
            // any export is requested.
            container.Resolve<IExportModel>();
        }

        public override void OnStartUp(IFenterixContainer container)
        {
        }

        #endregion
    }
}
