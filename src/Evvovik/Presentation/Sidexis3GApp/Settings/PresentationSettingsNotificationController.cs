using System;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Sidexis3GApp.Resources.Properties;

namespace Evvovik.Presentation.Sidexis3GApp.Settings
{
    /// <summary>
    /// Tells the user when the presentation settings were changed and stored (the settings model announces it with a
    /// <see cref="PresentationSettingsNotification"/>); the module creates it at start-up and it listens from then on.
    /// </summary>
    public class PresentationSettingsNotificationController : IDisposable
    {
        private readonly IDisposable _registration;

        public PresentationSettingsNotificationController(INotificationClient notificationClient, IFenterixEventAggregator eventAggregator)
        {
            _registration = notificationClient.RegisterFor<PresentationSettingsNotification>(
                n => eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.PresentationSettingsChangedMessage)));
        }

        public void Dispose()
        {
            _registration.Dispose();
        }
    }
}
