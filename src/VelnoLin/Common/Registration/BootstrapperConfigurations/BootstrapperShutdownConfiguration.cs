using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common.Registration.BootstrapperConfigurations
{
    public class BootstrapperShutdownConfiguration : FenterixBootstrapperConfigurationBase
    {
        /// <summary>
        /// Weak references, so this list never keeps a service alive. Services already collected
        /// are simply not notified.
        /// </summary>
        private readonly WeakList<ISupportShutdown> _shutdownSupporters = new WeakList<ISupportShutdown>();

        public override void ConfigureContainer(IFenterixContainer container)
        {
            // Every instance the container reports as created is checked here. Only
            // ISupportShutdown implementers are kept.
            container.OnInstanceCreated(info =>
            {
                if (info.Instance is ISupportShutdown supporter) _shutdownSupporters.Add(supporter);
            });
        }

        public override void BeginStopNotificationAndEvents(IFenterixContainer container)
        {
            // During shutdown notifications and event handling is cancelled,
            // In case that one service has to do some cleanup in other services.
            foreach (var supporter in _shutdownSupporters) supporter.BeginStopNotificationAndEvents();
        }

        /// <summary>
        /// Resumes the same tracked supporters that the begin call paused.
        /// </summary>
        public override void EndStopNotificationAndEvents(IFenterixContainer container)
        {
            // When container cleanup is finished, all service event handlings are reactivated
            // to not disturb container not shutting down.
            foreach (var supporter in _shutdownSupporters) supporter.EndStopNotificationAndEvents();
        }
    }
}
