// Stand-in for Prism 4's Bootstrapper (Microsoft.Practices.Prism): the steps that a program's bootstrapper overrides
// and the order in which Run calls them is set by the container-specific subclass (UnityBootstrapper).
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism
{
    public abstract class Bootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public abstract void Run();

        protected abstract ILoggerFacade CreateLogger();

        protected abstract IModuleCatalog CreateModuleCatalog();

        protected abstract DependencyObject CreateShell();

        protected abstract void InitializeModules();

        /// <summary>The region adapter mappings that the container holds; a subclass adds its adapters to them.</summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings() => ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
    }
}
