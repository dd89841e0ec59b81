using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.EventBridge;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Receives the notifications of the notification service and hands each to the subscriptions
    /// that it fits.
    /// </summary>
    public interface INotificationReceivingManager
    {
        Guid ClientId { get; }

        Task InitializeAsync();

        /// <summary>
        /// Subscribes until the returned handle is disposed.
        /// </summary>
        Task<IDisposable> SubscribeAsync<TNotification, TCategory>(NotificationSubscriptionRequest<TNotification, TCategory> request, CancellationToken cancellationToken = default);
    }
}
