using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.ServerPlugins
{
    /// <summary>
    /// The factories of the loaded plugins: each plugin class that implements one of the factory interfaces is
    /// created once, and its Provide method, called with a context from the given context factories, produces the
    /// plugin's instances.
    /// </summary>
    public class FactoryRepository
    {
        private readonly PluginRepository _pluginRepository;
        private readonly Type[] _factoryTypes;
        private readonly IReadOnlyDictionary<Type, Func<object>> _contextFactories;
        private readonly ILogger _logger;
        private readonly HashSet<Type> _builtTypes = new HashSet<Type>();
        private readonly List<FactoryEntry> _entries = new List<FactoryEntry>();

        public FactoryRepository(PluginRepository pluginRepository, Type[] factoryTypes, IReadOnlyDictionary<Type, Func<object>> contextFactories, ILogger logger)
        {
            _pluginRepository = pluginRepository;
            _factoryTypes = factoryTypes;
            _contextFactories = contextFactories;
            _logger = logger;
        }

        /// <summary>
        /// Builds the factories of the plugin types that were not built yet; true when there are new ones.
        /// </summary>
        public bool Refresh()
        {
            _pluginRepository.Refresh();
            var changed = false;
            foreach (var pluginType in _pluginRepository.PluginTypes.Where(type => !_builtTypes.Contains(type)))
            {
                _builtTypes.Add(pluginType);
                try
                {
                    var implemented = FactoryProcedures.ImplementedFactories(pluginType, _factoryTypes).ToList();
                    _entries.AddRange(FactoryProcedures.Build(pluginType, implemented, _contextFactories).ToList());
                    changed |= implemented.Any();
                }
                catch (Exception e)
                {
                    _logger.Warn($"Cannot create the plugin factory {pluginType.FullName}", e);
                }
            }

            return changed;
        }

        /// <summary>
        /// The factory guid and the creator of every plugin that produces <typeparamref name="T"/>.
        /// </summary>
        public IEnumerable<Tuple<Guid, Func<T>>> ResolveAll<T>()
        {
            return _entries.Where(entry => entry.ProducedType == typeof(T))
                .Select(entry => Tuple.Create(entry.FactoryGuid, new Func<T>(() => (T)entry.ConcreteFactory())))
                .ToList();
        }
    }
}
