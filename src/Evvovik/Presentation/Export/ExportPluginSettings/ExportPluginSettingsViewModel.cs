/*
 * Lists the supported export plugins as rows, each showing the activation state stored for it, and
 * writes the rows back on Save. Any toggle on a row reports true through onModifiedChanged. Save
 * keeps the NotSupportedPlugins from the stored configuration and rebuilds SupportedPlugins only
 * from the current rows.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    public class ExportPluginSettingsViewModel : ViewModelBase
    {
        private readonly ExportPluginConfigurationProvider _provider;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly System.Action<bool> _onModifiedChanged;

        public ExportPluginSettingsViewModel(ExportPluginConfigurationProvider provider, IExportPluginsFactory exportPluginsFactory, System.Action<bool> onModifiedChanged)
        {
            _onModifiedChanged = onModifiedChanged;
            _exportPluginsFactory = exportPluginsFactory;
            _provider = provider;
            // The stored configuration is loaded here for the activation states, in addition to
            // the load done inside GetSupportedPlugins.
            ExportPluginInfos = TransformExportPluginInfosToViewModels(GetSupportedPlugins(), _provider.LoadPluginConfiguration());
        }

        private IEnumerable<ExportPluginInfo> GetSupportedPlugins()
            => SupportedPluginsProvider.GetRegisteredAndSupportedPlugins(_provider.LoadPluginConfiguration(), _exportPluginsFactory);

        #region ExportPluginInfos

        public IEnumerable<ExportPluginItemViewModel> ExportPluginInfos { get; private set; }
        
        #endregion

        #region Public method Save

        public void Save()
        {
            var loadedPluginConfiguration = _provider.LoadPluginConfiguration();
            var pluginConfigurationToSave = new ExportPluginConfiguration
            {
                NotSupportedPlugins = loadedPluginConfiguration.NotSupportedPlugins.ToList(),
                SupportedPlugins = ExportPluginInfos.Select(it => new ExportPluginConfigurationItem {Identifier = it.PersistenceIdentifier, ActivationState = it.ActivationState}).ToList()
            };
            _provider.SavePluginConfiguration(pluginConfigurationToSave);
        }
        
        #endregion

        #region Private method TransformExportPluginInfosToViewModels

        private IEnumerable<ExportPluginItemViewModel> TransformExportPluginInfosToViewModels(
            IEnumerable<ExportPluginInfo> supportedPlugins,
            ExportPluginConfiguration pluginConfig)
        {
            return supportedPlugins.Select(exportPluginInfo => new ExportPluginItemViewModel(
                exportPluginInfo.PersistenceIdentifier, 
                exportPluginInfo.Instance, 
                GetActivationState(pluginConfig, exportPluginInfo.PersistenceIdentifier),
                () => _onModifiedChanged(true))
            ).ToList();
        }

        /// <summary>
        /// Identifiers are compared case-insensitively and the first match wins, so a stored
        /// "PluginA" matches the identifier "plugina".
        /// </summary>
        private static bool GetActivationState(ExportPluginConfiguration exportPluginConfig, string persistenceIdentifier)
        {
            foreach (var item in exportPluginConfig.SupportedPlugins)
            {
                if (string.Compare(item.Identifier, persistenceIdentifier,
                    System.StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return item.ActivationState;
                }
            }
            // wenn noch nicht in der config vorhanden -> default aktiviert
            return true;
        }
        #endregion

    }
}
