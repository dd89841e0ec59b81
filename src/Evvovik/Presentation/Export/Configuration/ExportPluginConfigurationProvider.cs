/*
 * Reads and writes the export plugin configuration. Loading merges the station-specific settings
 * with the global list of unsupported plugins. Saving stores the station-specific settings and
 * then calls each registered observer in registration order.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    public class ExportPluginConfigurationProvider
    {
        private readonly IFenterixCategorizedConfiguration _configuration;
        private readonly List<Action> _exportPluginConfigurationChangedObservers = new List<Action>();

        public ExportPluginConfigurationProvider(IFenterixCategorizedConfiguration configuration)
        {
            _configuration = configuration;
        }

        public ExportPluginConfiguration LoadPluginConfiguration()
        {
            var stationConfig = _configuration.LoadStationSpecificConfigurationFor<ExportPluginConfiguration>();
            var globalConfig = _configuration.LoadGlobalConfigurationFor<ExportPluginConfiguration>();

            // The global list replaces the station's own, so unsupported plugins are defined
            // globally while supported plugins stay per station.
            stationConfig.NotSupportedPlugins = globalConfig.NotSupportedPlugins;

            return stationConfig;
        }

        public void SavePluginConfiguration(ExportPluginConfiguration pluginConfiguration)
        {
            _configuration.StoreStationSpecificConfigurationFor(pluginConfiguration);
            // Observers run synchronously after the store, and an action registered twice is
            // called twice.
            _exportPluginConfigurationChangedObservers.ForEach(o => o());
        }

        internal void RegisterForExportPluginConfigurationChanges(Action action)
        {
            _exportPluginConfigurationChangedObservers.Add(action);
        }
    }
}
