/*
 * Wires the client-role module into the container: before initialization it registers the network
 * device model and the device manager, and at start-up it resolves the manager once so that it
 * exists before anything else asks for it.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule
{
    [FenterixModule(
    IncludeInRoles = "Client",
    ModuleName = "Evvovik.Api.AppServices.V5.Internal.ClientModule")]
    public class Module : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<NetworkDeviceModel>();
            
            container.Fluent(containerConfiguration =>
            {
                // Singleton means every later resolve returns the instance that OnStartUp creates
                // here.
                containerConfiguration.RegisterType<NetworkDeviceManager>().Singleton();
            });
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // Resolve the singleton instance as early as possible because it must always run
            container.Resolve<NetworkDeviceManager>();
        }
    }
}
