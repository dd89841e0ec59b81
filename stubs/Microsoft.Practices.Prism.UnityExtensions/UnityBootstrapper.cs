// Stand-in for Prism 4's UnityBootstrapper and UnityServiceLocatorAdapter (Microsoft.Practices.Prism.UnityExtensions):
// Run creates the logger, the module catalog and the container, configures the container (Prism's services where the
// program has not registered its own), sets the service locator, configures the region adapter mappings, creates the
// shell, creates the regions that the shell's elements name (RegionManager.CreateRegions, through the mapped adapters)
// and initializes the modules through the module manager, in that order. Setting a region manager on the shell,
// default region adapters and behaviors of the real library are not here.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper : Bootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        public override void Run()
        {
            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
            Logger.Log("Creating the module catalog.", Category.Debug, Priority.Low);
            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned no catalog.");
            Logger.Log("Creating and configuring the Unity container.", Category.Debug, Priority.Low);
            Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned no container.");
            ConfigureContainer();
            ConfigureServiceLocator();
            Logger.Log("Configuring the region adapters.", Category.Debug, Priority.Low);
            ConfigureRegionAdapterMappings();
            Logger.Log("Creating the shell.", Category.Debug, Priority.Low);
            Shell = CreateShell();
            if (Shell != null)
            {
                Logger.Log("Creating the shell's regions.", Category.Debug, Priority.Low);
                RegionManager.CreateRegions(Shell, Container.Resolve<RegionAdapterMappings>());
            }

            if (Container.IsRegistered<IModuleManager>())
            {
                Logger.Log("Initializing the modules.", Category.Debug, Priority.Low);
                InitializeModules();
            }

            Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
        }

        protected virtual IUnityContainer CreateContainer() => new UnityContainer();

        /// <summary>Registers the logger and the catalog, then Prism's services that the program has not registered.</summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance(Logger);
            Container.RegisterInstance(ModuleCatalog);
            RegisterTypeIfMissing(typeof(IServiceLocator), typeof(UnityServiceLocatorAdapter));
            RegisterTypeIfMissing(typeof(IModuleManager), typeof(ModuleManager));
            RegisterTypeIfMissing(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings));
            RegisterTypeIfMissing(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory));
        }

        protected virtual void ConfigureServiceLocator()
        {
            var serviceLocator = Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        protected override void InitializeModules() => Container.Resolve<IModuleManager>().Run();

        private void RegisterTypeIfMissing(Type fromType, Type toType)
        {
            if (Container.IsRegistered(fromType))
            {
                Logger.Log($"{fromType.Name} is already registered; Prism's default is not.", Category.Debug, Priority.Low);
                return;
            }

            Container.RegisterType(fromType, toType, new ContainerControlledLifetimeManager());
        }
    }

    /// <summary>The service locator over a Unity container.</summary>
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer _container;

        public UnityServiceLocatorAdapter(IUnityContainer container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => _container.Resolve(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => _container.ResolveAll(serviceType);
    }
}
