/*
 * Reports no export plugins and ignores registrations, so both queries return a new empty array
 * regardless of any earlier RegisterExportPlugin call.
 */
using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace WELVEZA.Dummies
{
    class ExportPluginsFactoryDummy : IExportPluginsFactory
    {
        public IReadOnlyCollection<ExportPluginInfo> GetAllExportPlugins()
        {
            return new ExportPluginInfo[0];
        }

        public IReadOnlyCollection<ExportPluginInfo> GetExportPlugins()
        {
            return new ExportPluginInfo[0];
        }

        /// <summary>
        /// Explicit implementation, reachable only through the interface; onConstruct is never
        /// invoked.
        /// </summary>
        void IExportPluginsFactory.RegisterExportPlugin<T>(string persistenceIdentifier, Action<T> onConstruct)
        {
        }
    }
}
