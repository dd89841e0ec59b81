using System;
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    /// <summary>
    /// Interface to decouple an ExportPlugin from Resolving mechanism
    /// </summary>
    public interface IExportPluginsFactory
    {
        /// <summary>
        /// Registers export plugin to resolve list correctly
        /// </summary>
        /// <typeparam name="T">Type of the export plugin</typeparam>
        /// <param name="persistenceIdentifier">The persistence identifier.</param>
        /// <param name="onConstruct">To fill static Information when constructed</param>
        void RegisterExportPlugin<T>(string persistenceIdentifier,
            Action<T> onConstruct = null) where T : class, IExportPlugin;

        /// <summary>
        /// Query all export plugins which are allowed to start
        /// </summary>
        /// <returns></returns>
        IEnumerable<ExportPluginInfo> GetExportPlugins();

        /// <summary>
        /// Query all export plugins which are available
        /// </summary>
        /// <returns></returns>
        IEnumerable<ExportPluginInfo> GetAllExportPlugins();
    }
}
