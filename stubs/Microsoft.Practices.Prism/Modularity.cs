// Stand-in for Prism 4's modularity (Microsoft.Practices.Prism.Modularity): ModuleInfo, ModuleCatalog, the module
// initializer and manager contracts and ModuleManager, doing the real work: the catalog loads once, checks that names
// are unique, that every dependency is in the catalog and that there is no cycle; the manager loads each module's
// assembly from its Ref (a file URI) and hands the modules that start when available, with everything they depend on,
// to the module initializer, dependencies first and otherwise in catalog order. Loading a module on demand later, module
// groups and remote module loading of the real library are not here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    /// <summary>Describes one module: its name, its type (assembly-qualified), where its assembly is and what it needs.</summary>
    [Serializable]
    public class ModuleInfo
    {
        public ModuleInfo() : this(null, null)
        {
        }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>((dependsOn ?? new string[0]).ToList());
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; }

        public InitializationMode InitializationMode { get; set; }

        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();

        /// <summary>The given modules and all that they depend on, each dependency before its dependents.</summary>
        IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules);
    }

    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }

    public interface IModuleManager
    {
        void Run();
    }

    /// <summary>A fault in the module catalog, e.g. a missing dependency or a cycle.</summary>
    [Serializable]
    public class ModularityException : Exception
    {
        public ModularityException(string moduleName, string message) : base(message)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private bool _isLoaded;

        public ModuleCatalog()
        {
            Items = new Collection<ModuleInfo>();
        }

        public Collection<ModuleInfo> Items { get; private set; }

        public virtual IEnumerable<ModuleInfo> Modules => Items;

        /// <summary>Fills the catalog once.</summary>
        public void Load()
        {
            _isLoaded = true;
            InnerLoad();
        }

        protected virtual void InnerLoad()
        {
        }

        public virtual void Initialize()
        {
            if (!_isLoaded)
            {
                Load();
            }

            var duplicate = Modules.GroupBy(m => m.ModuleName).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
            {
                throw new ModularityException(duplicate.Key, $"A module named {duplicate.Key} is in the catalog more than once.");
            }

            CompleteListWithDependencies(Modules);
        }

        public virtual IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules)
        {
            var byName = Modules.GroupBy(m => m.ModuleName).ToDictionary(g => g.Key, g => g.First());
            var ordered = new List<ModuleInfo>();
            var visiting = new HashSet<ModuleInfo>();

            void Visit(ModuleInfo module)
            {
                if (ordered.Contains(module))
                {
                    return;
                }

                if (!visiting.Add(module))
                {
                    throw new ModularityException(module.ModuleName, $"The module {module.ModuleName} depends on itself through its dependencies.");
                }

                foreach (var dependency in module.DependsOn ?? new Collection<string>())
                {
                    if (!byName.TryGetValue(dependency, out var dependencyModule))
                    {
                        throw new ModularityException(module.ModuleName, $"The module {module.ModuleName} depends on {dependency}, which is not in the catalog.");
                    }

                    Visit(dependencyModule);
                }

                visiting.Remove(module);
                ordered.Add(module);
            }

            foreach (var module in modules)
            {
                Visit(module);
            }

            return ordered;
        }
    }

    public class ModuleManager : IModuleManager
    {
        private static readonly Dictionary<string, Assembly> LoadedFromRef = new Dictionary<string, Assembly>();
        private readonly IModuleInitializer _moduleInitializer;
        private readonly IModuleCatalog _moduleCatalog;
        private readonly ILoggerFacade _loggerFacade;
        private readonly HashSet<ModuleInfo> _initialized = new HashSet<ModuleInfo>();

        static ModuleManager()
        {
            // A module assembly loaded from its Ref is found again when its types are looked up by name.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                lock (LoadedFromRef)
                {
                    return LoadedFromRef.TryGetValue(args.Name, out var assembly) ? assembly : null;
                }
            };
        }

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
        {
            _moduleInitializer = moduleInitializer ?? throw new ArgumentNullException(nameof(moduleInitializer));
            _moduleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            _loggerFacade = loggerFacade ?? throw new ArgumentNullException(nameof(loggerFacade));
        }

        /// <summary>Initializes the modules that start when available, dependencies first.</summary>
        public void Run()
        {
            _moduleCatalog.Initialize();

            var modules = _moduleCatalog.CompleteListWithDependencies(_moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable));
            foreach (var module in modules.Where(m => !_initialized.Contains(m)).ToList())
            {
                LoadAssembly(module);
                _loggerFacade.Log($"Initializing module {module.ModuleName}.", Category.Debug, Priority.Low);
                _moduleInitializer.Initialize(module);
                _initialized.Add(module);
            }
        }

        private static void LoadAssembly(ModuleInfo module)
        {
            if (string.IsNullOrEmpty(module.Ref) || !Uri.TryCreate(module.Ref, UriKind.Absolute, out var uri) || !uri.IsFile)
            {
                return;
            }

            var path = Path.GetFullPath(uri.LocalPath);
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => !a.IsDynamic && string.Equals(a.Location, path, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            var assembly = Assembly.LoadFrom(path);
            lock (LoadedFromRef)
            {
                LoadedFromRef[assembly.FullName] = assembly;
            }
        }
    }
}
