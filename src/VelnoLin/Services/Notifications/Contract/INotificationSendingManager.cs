using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Publishes notifications to all clients of the notification service, as far as the current
    /// <see cref="NotificationScope"/> lets them go out.
    /// </summary>
    public interface INotificationSendingManager
    {
        void Initialize();

        Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Publishes a notification of no patient and no category without waiting for it.
        /// </summary>
        void EnqueueNotification(object notification);
    }
}
