using Evvovik.Sidexis.Business.Common.Contracts.Server;
using Evvovik.Sidexis.Business.Common.Server;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Server;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// The server keeps the data in-process as the standalone server does, but its notifications go out to the
    /// clients, and it collects the Web API controllers, WCF hosts and data service controllers that the facade
    /// stubs and modules register for hosting.
    /// </summary>
    public class BootstrapperServerRoleConfiguration : BootstrapperStandaloneServerConfiguration
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            base.ConfigureContainer(container);

            container.RegisterSingletonInstance<IMediaManagerCachingStrategy, MediaManagerServerCachingStrategy>();

            // Replaces the standalone forwarder: notifications are forwarded to the connected clients.
            container.RegisterSingletonInstance<INotificationForwarder, NotificationForwarder>();

            // The notification managers of the server's own services, over the registered sender and receiver, as the
            // client role registers them.
            container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();
            container.RegisterSingletonInstance<INotificationManager, NotificationManager>();
            container.RegisterSingletonInstance<INotificationSendingManager, NotificationSendingManager>();
            container.RegisterSingletonInstance<INotificationReceivingManager, NotificationReceivingManager>();

            // One registrar serves the stubs that register controllers and the host that reads their metadata.
            container.Fluent(c => c.RegisterType<WebApiRegistrar>().SetRole<IWebApiRegistrar>().SetRole<IWebApiMetadata>().Singleton());
            container.RegisterSingletonInstance<IServiceHostRegistrar, ServiceHostRegistrar>();
            container.RegisterSingletonInstance<IDataServicesRegistrar, DataServicesRegistrar>();

            container.RegisterDataServicesControllers();

            // The API facades of the server register the migrations of the modules with it.
            container.RegisterSingletonInstance<IServerMigrationWorker, ServerMigrationWorker>();
        }
    }
}
