/*
 * Builds the export overview and decides which export plugins it offers. A plugin is offered when
 * the factory has it registered, the loaded plugin configuration does not list it as not
 * supported, and the configuration does not mark it inactive. The constructor subscribes to two
 * things. Changes to the exportable image view make WPF re-query its commands. Changes to the
 * plugin configuration reload the cached configuration and refresh the open overview.
 * ShowExportView creates the view model and registers the view. EndOutput drops that view model,
 * so later configuration changes no longer reach it, and cancels running exports.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

#endregion

namespace Evvovik.Presentation.Export
{
    public class ExportModel : IExportModel, IOutputOverviewWorkflowStepContext
    {
        #region c'tors

        public ExportModel(ILayoutManager layoutManager, IExportPluginsFactory exportPluginsFactory,
            NotifyPropertyChangedListener notifyPropertyChangedListener,
            IExportableImageViewProvider exportableImageViewProvider,
            ExportPluginConfigurationProvider exportPluginConfigurationProvider,
            IHelpManager helpManager)
        {
            _exportPluginsFactory = exportPluginsFactory;
            _layoutManager = layoutManager;
            _exportPluginConfigurationProvider = exportPluginConfigurationProvider;
            _helpManager = helpManager;
            // When ExportableImageViewInfo changes, CommandManager.InvalidateRequerySuggested
            // makes WPF call CanExecute on its commands again, so any state that depends on
            // CanShowOutputOverview is re-evaluated.
            notifyPropertyChangedListener.Attach(exportableImageViewProvider, p => p.ExportableImageViewInfo,
                CommandManager.InvalidateRequerySuggested);
            // Any configuration change replaces the cached configuration and refreshes the
            // overview if it is open.
            _exportPluginConfigurationProvider.RegisterForExportPluginConfigurationChanges(
                RefreshPluginConfiguration);
        }

        #endregion

        #region functions

        #region IExportModel

        public void ShowOutputOverview()
        {
            ShowExportView();
        }

        /// <summary>
        /// Each call to GetSupportedExportPlugins reads the factory and the configuration again.
        /// The first check returns false when nothing is supported. Otherwise every supported
        /// plugin gets Refresh before IsEnabled is read, so the answer reflects the plugins'
        /// current state.
        /// </summary>
        public bool CanShowOutputOverview
        {
            get
            {
                if (!GetSupportedExportPlugins().Any())
                    return false;

                GetSupportedExportPlugins().ForEach(p => p.Refresh());
                return
                    GetSupportedExportPlugins().Any(p => p.IsEnabled);
            }
        }

        #endregion

        #region IOutputOverviewWorkflowStepContext

        public void EndOutput()
        {
            // Clearing the field makes RefreshExportView skip the closed overview on later
            // configuration changes.
            _exportViewModel = null;
            GetSupportedExportPlugins().ForEach(p => p.CancelExport());
        }

        #endregion

        public void ShowExportView()
        {
            _exportPluginsFactory.GetExportPlugins();
            // The method itself is handed over, not a finished list, so the view model can ask for
            // the current set of plugins each time it calls it.
            _exportViewModel = new ExportViewModel(GetSupportedExportPlugins);
            var exportOverview = new LayoutableView(
                new ExportView(_exportViewModel),
                ContextCategory.Datasheet, _helpManager);
            exportOverview.RegisterContextHelp(Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                Evvovik.Export.Resources.Properties.Resources.HelpTitle);
            _layoutManager.RegisterView(exportOverview);
        }

        #endregion

        #region fields

        private readonly ILayoutManager _layoutManager;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly ExportPluginConfigurationProvider _exportPluginConfigurationProvider;
        private readonly IHelpManager _helpManager;
        private ExportViewModel _exportViewModel;
        private ExportPluginConfiguration _pluginConfiguration;

        #endregion

        #region properties

        /// <summary>
        /// Loads the configuration lazily on first use. After that it is reloaded only through
        /// RefreshPluginConfiguration. If the provider returns null, every access tries to load it
        /// again.
        /// </summary>
        private ExportPluginConfiguration PluginConfiguration
        {
            get
            {
                if (_pluginConfiguration == null)
                {
                    LoadPluginConfiguration();
                }
                return _pluginConfiguration;
            }
        }

        #endregion

        #region auxiliaries

        /// <summary>
        /// Pipeline: registered plugins, minus those the configuration lists as not supported,
        /// minus those the configuration marks inactive, mapped to their instances.
        /// </summary>
        private IEnumerable<IExportPlugin> GetSupportedExportPlugins()
        {
            return
                TransformExportInfosToExportPlugins(
                    SupportedPluginsProvider.GetRegisteredAndSupportedPlugins(PluginConfiguration,
                        _exportPluginsFactory), PluginConfiguration);
        }

        private static IEnumerable<IExportPlugin> TransformExportInfosToExportPlugins(
            IEnumerable<ExportPluginInfo> supportedPlugins, ExportPluginConfiguration pluginConfig)
        {
            // SingleOrDefault throws InvalidOperationException if two configured entries share one
            // identifier. A plugin with no configured entry is kept. Example: registered A, B, C,
            // with A configured active and B configured inactive, yields the instances of A and C.
            return supportedPlugins.Select(it => new
            {
                Plugin = it,
                ConfiguredPlugin =
                    pluginConfig.SupportedPlugins.SingleOrDefault(it2 => it2.Identifier == it.PersistenceIdentifier)
            })
                .Where(it => it.ConfiguredPlugin == null || it.ConfiguredPlugin.ActivationState)
                .Select(it => it.Plugin.Instance).ToList();
        }

        /// <summary>
        /// Method to refresh loaded plugin configuration and refreshes the export view.
        /// </summary>
        private void RefreshPluginConfiguration()
        {
            LoadPluginConfiguration();
            RefreshExportView();
        }

        /// <summary>
        /// Method to load the export plugin configuration.
        /// </summary>
        private void LoadPluginConfiguration()
        {
            _pluginConfiguration = _exportPluginConfigurationProvider.LoadPluginConfiguration();
        }

        /// <summary>
        /// Method to refresh the export view.
        /// </summary>
        private void RefreshExportView()
        {
            if (_exportViewModel != null)
            {
                _exportViewModel.Refresh();
            }
        }

        #endregion
    }
}
