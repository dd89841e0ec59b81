/*
 * Adds this tool's own registrations to the bootstrapper: a singleton dock host adapter, a
 * singleton lock manager exposed as ILockManager, and the Workflow that Program later resolves,
 * plus region adapter mappings for four WPF control types.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.LockingService.Client;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace PreviewImageGenerator
{

    public class BootstrapperAdditionalConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IDockHostAdapter, DockHostAdapter>();

            container.Fluent(c =>
                c.RegisterType<LockManager>().SetRole<ILockManager>().Singleton());

            // Workflow is registered so the container can build it with its constructor
            // dependencies when Program resolves it after the bootstrapper runs.
            container.RegisterSingletonInstance<Workflow>();
        }

        public override void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings)
        {
            // Resolves IDockHostAdapter from the container, so the singleton registered in
            // ConfigureContainer must already be in place when this method runs.
            var dockHostAdapter = container.Resolve<IDockHostAdapter>();
            mappings.RegisterMapping(typeof(DockHost), dockHostAdapter.ToRegionAdapter());
            mappings.RegisterMapping(typeof(ContentControl), container.Resolve<FenterixContentControlRegionAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(ItemsControl), container.Resolve<FenterixItemsControlRegionAdapter>().ToRegionAdapter());
            mappings.RegisterMapping(typeof(Selector), container.Resolve<FenterixSelectorRegionAdapter>().ToRegionAdapter());
        }

    }

}
