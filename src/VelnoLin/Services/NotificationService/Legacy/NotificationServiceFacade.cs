using System;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Types;

namespace VelnoLin.Services.NotificationService.Legacy;

/// <summary>
/// WCF facade of the V1 notification service over the server's legacy notification manager:
/// clients poll their session's notifications and push notifications to every other session.
/// </summary>
[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
public class NotificationServiceFacade : INotificationService
{
    private readonly ILegacyNotificationManager _legacyNotificationManager;

    public NotificationServiceFacade(ILegacyNotificationManager legacyNotificationManager)
    {
        _legacyNotificationManager = legacyNotificationManager;
    }

    public NotificationContainer GetNotifications(Guid clientId)
    {
        return new NotificationContainer
        {
            Notifications = _legacyNotificationManager.CollectNotificationsForClient(clientId)
                .Select(notification => new NotificationInfo { InnerNotification = notification })
                .ToArray()
        };
    }

    public void PushNotifications(NotificationInfo notificationInfo)
    {
        if (!NotificationConfig.IsEnabled) return;

        _legacyNotificationManager.Inform(notificationInfo.InnerNotification);
    }
}
