using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    /// <summary>
    /// What a client needs whether its server runs in-process (standalone) or is reached over REST: the client's
    /// way of keeping loaded media, its package updates from the server and the notification managers over the
    /// registered notification sender and receiver; at its start the client registers its locker with the lock service.
    /// </summary>
    public class BootstrapperClientRoleConfiguration : FenterixBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IMediaManagerCachingStrategy, MediaManagerClientCachingStrategy>();

            container.RegisterSingletonInstance<IClientPackageManager, ClientPackageManager>();

            // One instance each, so that the lock manager, the locker and every subscriber share the managers'
            // state; a program may register other managers after this configuration.
            container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();
            container.RegisterSingletonInstance<INotificationManager, NotificationManager>();
            container.RegisterSingletonInstance<INotificationSendingManager, NotificationSendingManager>();
            container.RegisterSingletonInstance<INotificationReceivingManager, NotificationReceivingManager>();
        }

        /// <summary>
        /// Under the receiving manager's client id (as WELVEZA's start does): until then the locker locks nothing.
        /// </summary>
        public override void InitializeComponents(IFenterixContainer container)
        {
            container.Resolve<ILocker>().Initialize(container.Resolve<INotificationReceivingManager>().ClientId.ToString());
        }
    }
}
