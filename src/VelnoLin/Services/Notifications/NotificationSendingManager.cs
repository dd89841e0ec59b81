using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Publishes notifications through the notification service's sender, each in a
    /// <see cref="NotificationMessage"/> that carries this process's ClientGuid as tracking id.
    /// </summary>
    public class NotificationSendingManager : INotificationSendingManager
    {
        private readonly INotificationSender _notificationSender;

        public NotificationSendingManager(INotificationSender notificationSender)
        {
            _notificationSender = notificationSender;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// A notification that the current <see cref="NotificationScope"/> holds back is dropped; one published while the
        /// scope disables sending is published once it closes.
        /// </summary>
        public Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (NotificationScope.Current?.Hold(() => PublishNotificationAsync(request, cancellationToken).ObserveExceptions()) == true) return Task.CompletedTask;
            if (!NotificationScope.IsSendingAllowed(request.Notification.GetType())) return Task.CompletedTask;

            var message = new NotificationMessage
            {
                Notification = request.Notification,
                Category = request.Category,
                PatientGuid = request.PatientGuid,
                TrackingId = NotificationScope.GlobalInstanceGuid
            };
            return Task.Run(() => _notificationSender.Inform(message), cancellationToken);
        }

        public void EnqueueNotification(object notification) =>
            PublishNotificationAsync(new PublishUseCaseNotificationRequest(notification)).ObserveExceptions();
    }
}
