/*
 * Registers the network device model and a single shared NetworkDeviceManager with the container
 * before initialization. At startup it resolves the manager so that its constructor runs, which
 * subscribes to device list notifications, adds the devices settings category and starts the first
 * sync.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Api.AppServices.V3.Internal.ClientModule
{
    [FenterixModule(ModuleName = "Evvovik.Api.AppServices.V3.Internal.ClientModule", IncludeInRoles = "Client")]
    public class Module : VelnoLin.Tools.Extensions.Modularity.FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<NetworkDeviceModel>();

            container.Fluent(c =>
            {
                c.RegisterType<NetworkDeviceManager>().Singleton();
            });
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // Create the device manager instance.
            container.Resolve<NetworkDeviceManager>();
        }
    }
}
