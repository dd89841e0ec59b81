/*
 * Collects export configurations and later hands them to the export plugin factory as
 * WrappingExportPlugin registrations. RegisterExport only stores a configuration; nothing reaches
 * the factory until RegisterExportPlugins runs, and each call of it passes every stored
 * configuration again.
 */
using System.Collections.Generic;
using Evvovik.Api.Common.V2.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class ExportRegistrar : IExportRegistrar
    {
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly List<ExportConfiguration> _exportPlugins = new List<ExportConfiguration>();
        public ExportRegistrar(IExportPluginsFactory exportPluginsFactory)
        {
            _exportPluginsFactory = exportPluginsFactory;
        }

        public void RegisterExport(ExportConfiguration exportConfiguration)
        {
            _exportPlugins.Add(exportConfiguration);
        }

        public void RegisterExportPlugins()
        {
            foreach (var exportPlugin in _exportPlugins)
            {
                var closureCopy = exportPlugin;
                // Each registration carries a callback that initializes the created plugin with
                // this iteration's configuration.
                _exportPluginsFactory.RegisterExportPlugin<WrappingExportPlugin>(exportPlugin.Name, plugin => plugin.Initialize(closureCopy));
            }
        }
    }
}
