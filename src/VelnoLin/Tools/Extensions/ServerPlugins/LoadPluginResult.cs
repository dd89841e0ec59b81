using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    /// <summary>
    /// Immutable outcome of loading the plugins of one module directory: the plugin types that were
    /// loaded, the files that failed, and the items of each load.
    /// </summary>
    public class LoadPluginResult
    {
        /// <summary>
        ///     Creates a new instance of <see cref="LoadPluginResult" />
        /// </summary>
        public LoadPluginResult(IReadOnlyCollection<Type> loadedTypes, IReadOnlyCollection<LoadPluginResultItem> loadFailures, IReadOnlyCollection<LoadPluginResultItem> loadResultItems)
        {
            LoadedTypes = loadedTypes;
            LoadFailures = loadFailures;
            LoadResultItems = loadResultItems;
        }

        public IReadOnlyCollection<Type> LoadedTypes { get; }

        public IReadOnlyCollection<LoadPluginResultItem> LoadFailures { get; }

        public IReadOnlyCollection<LoadPluginResultItem> LoadResultItems { get; }
    }
}
