/*
 * Prism Unity bootstrapper that carries out FenterixBootstrapper's startup and shutdown. Prism's
 * Run calls the overrides in its own order: CreateLogger, CreateModuleCatalog, ConfigureContainer,
 * ConfigureRegionAdapterMappings, CreateShell, then InitializeModules. Along the way this class
 * reads module settings from the owning FenterixBootstrapper and hands the wrapped container to
 * its configuration objects. One ModuleProbingResult is shared between the module catalog and the
 * container. FenterixContainer wraps Prism's Unity container once and is reused after that.
 * Shutdown lets the configurations stop in two passes and then disposes the container.
 */
using System.Configuration;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using CommonServiceLocator;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Shell.Contracts;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Modularity.ModuleLogging;

namespace VelnoLin
{
    public class UnityBootstrapperAdapter : UnityBootstrapper
    {
        protected readonly ILoggerService         _loggerService;
        protected readonly FenterixBootstrapper         _fenterixBootstrapper;

        private readonly ModuleFilter       _moduleFilter;
        /// <summary>
        /// One instance is given to the directory catalog to fill and is also registered as
        /// IModuleProbingResult, so anything that resolves it later sees what probing found.
        /// </summary>
        private readonly ModuleProbingResult _moduleProbingResult;
        private IFenterixContainer             _fenterixContainer;

        public UnityBootstrapperAdapter(ILoggerService loggerService, FenterixBootstrapper fenterixBootstrapper, ModuleFilter moduleFilter)
        {
            _fenterixBootstrapper = fenterixBootstrapper;
            _moduleFilter = moduleFilter;
            _loggerService = loggerService;

            _moduleProbingResult = new ModuleProbingResult();
        }

        /// <summary>
        /// Created on first use and cached. During Run, the first use is in ConfigureContainer,
        /// after Prism has created Container.
        /// </summary>
        public IFenterixContainer FenterixContainer => _fenterixContainer ?? (_fenterixContainer = new FenterixContainer(Container));

        public ILogger FenterixLogger { get; private set; }

        protected override ILoggerFacade CreateLogger()
        {
            // Prism calls this first in Run, so FenterixLogger is set before anything else is logged.
            FenterixLogger = _loggerService.GetLogger("CAL");
            return new LoggerAdapter(FenterixLogger);
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.CreateModuleCatalog");

            // Null unless a derived class overrides GetDefaultLoadBehavior; the value is passed to
            // the directory catalog unchanged.
            var loadBehavior = GetDefaultLoadBehavior();
            var directoryCatalog = new FenterixDirectoryModuleCatalog(_fenterixBootstrapper.ModulePath, _fenterixBootstrapper.ModuleNameFilter, _fenterixBootstrapper.ExecutionContext, _loggerService.GetLogger(GetType()), _moduleProbingResult, _moduleFilter, loadBehavior);

            var catalog = new ModuleCatalog();
            // The directory catalog's items are copied into a plain ModuleCatalog, and that plain
            // catalog is what Prism receives.
            catalog.Items.AddRange(directoryCatalog.Items);

            return catalog;
        }

        protected virtual bool? GetDefaultLoadBehavior()
        {
            return default(bool?);
        }

        protected override void ConfigureContainer()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.ConfigureContainer");

            // The unity section is optional: when it is absent, GetSection returns null and
            // Configure is skipped.
            var configuration = (UnityConfigurationSection)ConfigurationManager.GetSection("unity");
            configuration?.Configure(Container);

            // These registrations come before base.ConfigureContainer, which only adds Prism's
            // defaults when they are missing. As a result, FenterixModuleInitializer replaces
            // Prism's default IModuleInitializer as a single shared instance.
            Container.RegisterInstance(_loggerService);

            Container.RegisterInstance<IExecutionContext>(_fenterixBootstrapper);
            Container.RegisterInstance<IModuleProbingResult>(_moduleProbingResult);
            Container.RegisterType<IModuleInitializer, FenterixModuleInitializer>(new ContainerControlledLifetimeManager());

            base.ConfigureContainer();

            // Every configuration registers its types first, and only then do all of them
            // initialize components. This way one configuration's InitializeComponents can resolve
            // types that another one registered.
            _fenterixBootstrapper.Configurations.ForEach(i => i.ConfigureContainer(FenterixContainer));
            _fenterixBootstrapper.Configurations.ForEach(i => i.InitializeComponents(FenterixContainer));
        }

        protected override DependencyObject CreateShell()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.CreateShell");

            // Without an IShell registration no shell is created, and Prism skips shell
            // initialization when this returns null.
            if (!Container.IsRegistered<IShell>())
            {
                return null;
            }

            var shell = Container.Resolve<IShell>();
            if (shell != null)
            {
                shell.Show();
            }
            else
            {
                _loggerService?.GetLogger(typeof (UnityBootstrapperAdapter))?.Debug($"-> {nameof(UnityBootstrapperAdapter)}.{nameof(CreateShell)} - No shell could be resolved");
            }

            // An IShell that is not a DependencyObject is still shown, but it is returned as null.
            return shell as DependencyObject;
        }

        protected override void InitializeModules()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.InitializeModules");

            // The logger initializer and the module initialization service are registered before
            // Prism initializes modules. The configurations' InitializeModules runs only after
            // Prism's module initialization has returned.
            Container.RegisterType<ModuleLoggerInitializer>();
            RegisterModuleInitializationService();
            
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.base.InitializeModules");
            InitializeModulesInternal();

            _fenterixBootstrapper.Configurations.ForEach(fenterixBootstrapperConfiguration => fenterixBootstrapperConfiguration.InitializeModules(FenterixContainer));
        }

        /// <summary>
        /// Runs Prism's module initialization on its own, without the registrations and
        /// configuration callbacks that InitializeModules adds.
        /// </summary>
        protected void InitializeModulesInternal()
        {
            base.InitializeModules();
        }

        protected virtual void RegisterModuleInitializationService()
        {
            // One instance for the container's lifetime; a derived adapter can override this
            // method to register a different one.
            Container.RegisterInstance<IModuleInitializationService>(new ModuleInitializationService(), new ContainerControlledLifetimeManager());
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.ConfigureRegionAdapterMappings");
            // Prism has already configured ServiceLocator.Current earlier in Run. If it returns no
            // mappings, no configuration is asked to add any.
            var registeredRegionAdapterMappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            if (registeredRegionAdapterMappings == null)
            {
                return null;
            }
            var regionAdapterMappings = new PrismRegionAdapterMappingsAdapter(registeredRegionAdapterMappings);

            // Configurations add their mappings through the wrapper, and the wrapped Prism
            // mappings are what this method returns.
            _fenterixBootstrapper.Configurations.ForEach(fenterixBootstrapperConfiguration => fenterixBootstrapperConfiguration.ConfigureRegionAdapterMappings(FenterixContainer, regionAdapterMappings));

            return regionAdapterMappings.RegionAdapterMappings;
        }

        public virtual void Shutdown()
        {
            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.Shutdown");
            // Materialized once so that both passes see the same configurations.
            var shutdownBootstrappers = _fenterixBootstrapper.Configurations.OfType<IShutdownSupportingBootstrapper>().ToList();

            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.Shutdown.BeginStopNotificationAndEvents");
            // Every configuration gets BeginStopNotificationAndEvents before any configuration
            // gets EndStopNotificationAndEvents.
            foreach (var shutdownBootstrapper in shutdownBootstrappers)
            {
                shutdownBootstrapper.BeginStopNotificationAndEvents(FenterixContainer);
            }

            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.Shutdown.EndStopNotificationAndEvents");
            foreach (var shutdownBootstrapper in shutdownBootstrappers)
            {
                shutdownBootstrapper.EndStopNotificationAndEvents(FenterixContainer);
            }

            _loggerService?.GetLogger(typeof(UnityBootstrapperAdapter))?.Debug("-> UnityBootstrapperAdapter.Shutdown.Container.Dispose");
            // Disposed last, after all configurations have stopped. Unity also disposes the
            // instances it owns with container-controlled lifetimes, and the cached
            // FenterixContainer still wraps this disposed container.
            Container.Dispose();
        }
    }
}
