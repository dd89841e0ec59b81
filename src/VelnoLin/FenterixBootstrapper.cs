/*
 * Holds module-loading settings and a set of configuration objects, and hands the actual startup
 * and shutdown to a UnityBootstrapperAdapter built in the constructor. The adapter reads
 * ModulePath, ModuleNameFilter, ExecutionContext and Configurations back from this instance. In
 * turn, this instance exposes the adapter's container and logger as its IExecutionContext members.
 * The static constructor runs once before the first instance: it calls
 * ExternalAssemblyResolver.Access and times GenericTypeMapper.InitializeTypeProbing. Configure
 * lets an OWIN host pass its app builder to the server configurations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Modularity;
using Owin;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin
{
    public class FenterixBootstrapper : IFenterixBootstrapper, IExecutionContext
    {
        /// <summary>
        /// Defaults used by the shorter constructor: the catalog path Modules and the file pattern
        /// *Module.dll.
        /// </summary>
        private const string DEFAULT_MODULE_CATALOG_PATH  = "Modules";
        private const string DEFAULT_MODULE_NAME_FILTER   = "*Module.dll";

        /// <summary>
        /// Static, so every new instance replaces it with a logger for its own runtime type.
        /// </summary>
        private static ILogger _logger;

        protected readonly UnityBootstrapperAdapter _unityBootstrapperAdapter;

        static FenterixBootstrapper()
        {
            ExternalAssemblyResolver.Access();

            using (Performance.Measure($"{nameof(GenericTypeMapper)}.{nameof(GenericTypeMapper.InitializeTypeProbing)}()"))
            {
                GenericTypeMapper.InitializeTypeProbing();
            }
        }

        public FenterixBootstrapper(IEnumerable<IFenterixBootstrapperConfiguration> bootstrapperConfigurations, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
            : this(bootstrapperConfigurations, DEFAULT_MODULE_CATALOG_PATH, DEFAULT_MODULE_NAME_FILTER, moduleFilter, executionContext)
        {
        }

        public FenterixBootstrapper(IEnumerable<IFenterixBootstrapperConfiguration> bootstrapperConfigurations, string moduleCatalogPath, string moduleNameFilter, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
        {
            ExecutionContext = executionContext;
            ModuleFilter = moduleFilter;

            // A null list becomes empty, so the ForEach and OfType loops here and in the adapter
            // run over nothing instead of failing.
            Configurations = bootstrapperConfigurations ?? Enumerable.Empty<IFenterixBootstrapperConfiguration>();
                
            ModuleNameFilter  = moduleNameFilter;
            ModulePath = moduleCatalogPath;

            var loggerService = LoggerService.GetInstance();
            _logger = loggerService.GetLogger(this.GetType());
            // Created last: CreateBootstrapperAdapter is virtual and reads ModuleFilter, and its
            // Debug call needs _logger, so both must be set first.
            _unityBootstrapperAdapter = CreateBootstrapperAdapter(loggerService);
        }

        protected virtual UnityBootstrapperAdapter CreateBootstrapperAdapter(ILoggerService loggerService)
        {
            _logger?.Debug($"{nameof(FenterixBootstrapper)} -> creating {nameof(UnityBootstrapperAdapter)}");
            return new UnityBootstrapperAdapter(loggerService, this, ModuleFilter);
        }

        public ModuleExecutionContext ExecutionContext { get; private set; }

        public ModuleFilter ModuleFilter { get; private set; }

        internal string ModulePath { get; private set; }

        internal string ModuleNameFilter { get; private set; }

        public IEnumerable<IFenterixBootstrapperConfiguration> Configurations { get; private set; }

        public void Shutdown()
        {
            _logger?.Debug($"{nameof(FenterixBootstrapper)} -> {nameof(Shutdown)}");
            _unityBootstrapperAdapter.Shutdown();
        }

        /// <summary>
        /// Created lazily by the adapter around Prism's Unity container and cached there.
        /// </summary>
        public IFenterixContainer Container => _unityBootstrapperAdapter.FenterixContainer;

        /// <summary>
        /// Null until the adapter's Run has called CreateLogger.
        /// </summary>
        public ILogger Logger => _unityBootstrapperAdapter.FenterixLogger;

        public virtual void Run()
        {
            _logger.Info($"FENTERIX version: {Assembly.GetExecutingAssembly().GetName().Version}");
            using (Performance.Measure($"{nameof(Bootstrapper)}.{nameof(Run)}()"))
            {
                _unityBootstrapperAdapter.Run();
            }
        }

        public void Configure(IAppBuilder appBuilder)
        {
            _logger?.Debug($"{nameof(FenterixBootstrapper)} -> {nameof(Configure)}");
            // Only configurations that also implement IFenterixServerBootstrapperConfiguration
            // take part, in the order of Configurations. Each one receives Container as it was
            // filled during Run.
            Configurations.OfType<IFenterixServerBootstrapperConfiguration>().ForEach(c =>
            {
                c.Configure(appBuilder, Container);
            });
        }
    }
}
