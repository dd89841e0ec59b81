/*
 * Collects export plugin registrations and resolves them once from the container.
 * RegisterExportPlugin records a type, its persistence identifier and an optional callback, and it
 * registers the type with the container. The first call to GetExportPlugins or GetAllExportPlugins
 * resolves each registration in order, runs its callback and caches the result. After that call
 * _hasStarted is set and further registration throws, so every registration must come before the
 * first read. No locking is used.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Export
{
    /// <summary>
    /// Stores the callback typed on IExportPlugin, so that registrations of different plugin types
    /// can share one list.
    /// </summary>
    class ExportPluginRegistration
    {
        public ExportPluginRegistration(Type type, string persistenceIdentifier, Action<IExportPlugin> onConstruct)
        {
            Type = type;
            PersistenceIdentifier = persistenceIdentifier;
            OnConstruct = onConstruct;
        }

        public Type Type { get; private set; }

        public string PersistenceIdentifier { get; private set; }

        public Action<IExportPlugin> OnConstruct { get; private set; }
    }

    public class ExportPluginsFactory : IExportPluginsFactory
    {
        private readonly IFenterixContainer _container;
        private bool _hasStarted;
        private readonly List<ExportPluginRegistration> _registeredExportPlugins = new List<ExportPluginRegistration>();
        private readonly List<ExportPluginInfo> _resolvedExportPlugins = new List<ExportPluginInfo>();

        public ExportPluginsFactory(IFenterixContainer container)
        {
            _container = container;
        }

        public void RegisterExportPlugin<T>(string persistenceIdentifier, Action<T> onConstruct = null) where T : class, IExportPlugin
        {
            if (_hasStarted)
            {
                throw new Exception("Registering export plugins is only possible during system startup.");
            }

            // The wrapper turns a null callback into a no-op, so InstanciatePlugins can call
            // OnConstruct unconditionally. The cast back to T holds because the instance is
            // resolved from the same typeof(T).
            var registration = new ExportPluginRegistration(typeof(T), persistenceIdentifier, plugin =>
            {
                if (onConstruct == null)
                {
                    return;
                }

                onConstruct((T)plugin);
            });

            _registeredExportPlugins.Add(registration);
            // The container registration is what lets InstanciatePlugins later resolve the type.
            _container.Register<T>();
        }

        public IEnumerable<ExportPluginInfo> GetExportPlugins()
        {
            if (!_hasStarted)
            {
                InstanciatePlugins();
            }

            // The flag is set only after instantiation has run, so later calls reuse
            // _resolvedExportPlugins instead of resolving again.
            _hasStarted = true;

            var result = new List<ExportPluginInfo>();

            // Cached entries stay in registration order; report and print plugins are left out
            // here but still appear in GetAllExportPlugins.
            foreach (var pluginInfo in _resolvedExportPlugins)
            {
                // remove report plugins, because in sidexis these extension points are handled independantly.
                if (pluginInfo.Instance is IReportExportPlugin || pluginInfo.Instance is IPrintPlugin)
                {
                    continue;
                }

                result.Add(pluginInfo);
            }

            return result;
        }

        public IEnumerable<ExportPluginInfo> GetAllExportPlugins()
        {
            if (!_hasStarted)
            {
                InstanciatePlugins();
            }

            _hasStarted = true;

            // Returns the internal cached list itself, so callers share that instance.
            return _resolvedExportPlugins;
        }

        private void InstanciatePlugins()
        {
            foreach (var exportPlugin in _registeredExportPlugins)
            {
                // Registering the same type twice gives two entries, each resolved and constructed
                // separately.
                var plugin = (IExportPlugin)_container.Resolve(exportPlugin.Type);
                // The callback runs before the plugin becomes visible in the cache, so any setup
                // it does has finished by the time a caller sees the plugin.
                exportPlugin.OnConstruct(plugin);
                _resolvedExportPlugins.Add(new ExportPluginInfo(exportPlugin.PersistenceIdentifier, plugin));
            }
        }
    }
}
