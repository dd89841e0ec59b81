/*
 * Filters the factory's registered export plugins against the configuration's list of
 * not-supported plugins. The result is then filtered further by activation state in ExportModel.
 */
namespace Evvovik.Presentation.Export
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Shell.Contracts.Export;

    using Evvovik.Presentation.Export.Configuration;
    using Evvovik.Sidexis.Business.Common.Contracts.Export;

    /// <summary>
    /// Static class for determination of supported plugins which are compatible with the current plugin configuration.
    /// </summary>
    internal static class SupportedPluginsProvider
    {
        internal static IEnumerable<ExportPluginInfo> GetRegisteredAndSupportedPlugins(ExportPluginConfiguration pluginConfig, IExportPluginsFactory exportPluginsFactory)
        {
            var registeredPlugins = exportPluginsFactory.GetExportPlugins();
            // Every registered plugin is paired with every not-supported entry. A plugin is kept
            // for removal when its PersistenceIdentifier equals an entry's Identifier; identifiers
            // differing only in case do not pass the first filter.
            var registeredPluginsNotSupported =
                registeredPlugins.SelectMany(registeredPlugin => pluginConfig.NotSupportedPlugins, (registeredPlugin, notSupportedPlugin) => new { registeredPlugin, notSupportedPlugin })
                    .Where(a => a.registeredPlugin.PersistenceIdentifier == a.notSupportedPlugin.Identifier)
                    .Where(a => string.Compare(a.registeredPlugin.PersistenceIdentifier, a.notSupportedPlugin.Identifier, StringComparison.InvariantCultureIgnoreCase) == 0)
                    .Select(a => a.registeredPlugin);
            // Except compares by the plugin info's equality and also collapses duplicate
            // registered entries into one. ToList fixes the result, so later changes to the
            // factory do not affect it.
            return registeredPlugins.Except(registeredPluginsNotSupported).ToList();
        }
    }
}
