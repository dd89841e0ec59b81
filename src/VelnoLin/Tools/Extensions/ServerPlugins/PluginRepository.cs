using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    /// <summary>
    /// The server plugins of one kind: the plugin directories found under the source path (e.g. the media share),
    /// copied to a local cache and loaded from there, and the plugin types found in them.
    /// </summary>
    public class PluginRepository
    {
        private readonly ILogger _logger;
        private readonly string _sourceBasePath;
        private readonly string _localBasePath;
        private readonly Type[] _pluginInterfaces;
        private readonly HashSet<string> _knownDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Type> _pluginTypes = new List<Type>();
        private readonly object _lock = new object();

        public PluginRepository(ILoggerService loggerService, string sourceBasePath, string localBasePath, Type[] pluginInterfaces)
        {
            _logger = loggerService.GetLogger(GetType());
            _sourceBasePath = sourceBasePath;
            _localBasePath = localBasePath;
            _pluginInterfaces = pluginInterfaces;
        }

        /// <summary>
        /// The plugin types loaded so far.
        /// </summary>
        public IReadOnlyCollection<Type> PluginTypes
        {
            get { lock (_lock) return _pluginTypes.ToList(); }
        }

        /// <summary>
        /// Empties the local cache that an earlier run left, then loads the plugins found now.
        /// </summary>
        public void Startup()
        {
            foreach (var directory in Directory.EnumerateDirectories(_localBasePath))
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception e)
                {
                    _logger.Warn($"Cannot clear the plugin cache {directory}", e);
                }
            }

            Refresh();
        }

        /// <summary>
        /// Loads the plugin directories that appeared in the source path since the last call; true when new plugin
        /// types were loaded.
        /// </summary>
        public bool Refresh()
        {
            lock (_lock)
            {
                var newDirectories = PluginProcedures.GetPluginDirectories(_sourceBasePath)
                    .Where(directory => !_knownDirectories.Contains(directory.Name))
                    .ToList();
                if (!newDirectories.Any())
                    return false;

                var countBefore = _pluginTypes.Count;
                foreach (var cachedDirectory in newDirectories.CachedAt(_localBasePath))
                {
                    _knownDirectories.Add(cachedDirectory.Name);
                    var result = PluginProcedures.LoadPluginTypes(cachedDirectory.FullName, _pluginInterfaces);
                    foreach (var failure in result.LoadFailures)
                    {
                        _logger.Warn($"Cannot load plugin file {failure.AssemblyPath}", failure.Exception);
                    }

                    _pluginTypes.AddRange(result.LoadedTypes.Except(_pluginTypes));
                }

                return _pluginTypes.Count > countBefore;
            }
        }
    }
}
