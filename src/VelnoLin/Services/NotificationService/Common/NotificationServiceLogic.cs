/*
 * Implements the notification service. Clients poll for their queued notifications, and pushed
 * notifications are broadcast to every client session. The single NotificationManager acts as both
 * source and sender, so pushes land in the same queues that polling empties. Objects queued by
 * server code are serialized to JSON with type names, while pushed strings are returned exactly as
 * received.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace VelnoLin.Services.NotificationService.Common
{
    public class NotificationServiceLogic : INotificationService
    {
        private readonly INotificationSource _notificationSource;
        private readonly INotificationSender _notificationSender;
        private readonly JsonSerializerSettings _jsonSettings;
        private readonly ILogger _logger;

        public NotificationServiceLogic(NotificationManager notificationManager, ILoggerService loggerService)
        {
            _notificationSource = notificationManager;
            _notificationSender = notificationManager;
            _logger = loggerService.GetLogger(GetType());
            // TypeNameHandling.All writes $type for every object so concrete types can be rebuilt
            // on reading, and PreserveReferencesHandling.Objects emits $id/$ref so a repeated
            // reference is written only once.
            _jsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            };
        }

        public NotificationContainer GetNotifications(Guid clientId)
        {
            var notifications = _notificationSource.CollectNotificationsForClient(clientId);
            return new NotificationContainer()
            {
                Notifications = notifications.Select(notification => new NotificationInfo()
                    {
                        InnerNotification = notification is ClientNotificationWrapper notificationWrapper
                            ? notificationWrapper.InnerNotification
                            : JsonConvert.SerializeObject(notification, _jsonSettings)
                    })
                    .ToArray()
            };
        }

        public void PushNotifications(NotificationInfo notificationInfo)
        {
            if (!NotificationConfig.IsEnabled) return;

            _logger.Debug($"Received push: {notificationInfo.InnerNotification}");

            // Wrapping the string makes GetNotifications pass it through instead of serializing it
            // again; delivery is handed to ObservedTask.RunObserved rather than called inline.
            VelnoLin.Tools.Tasks.ObservedTask.RunObserved(() => _notificationSender.Inform(new ClientNotificationWrapper(notificationInfo.InnerNotification)));
        }
    }
}
