using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Receives the <see cref="NotificationMessage"/>s of the notification service's receiver and
    /// calls the handler of each subscription whose notification type, categories and patient the
    /// message fits.
    /// </summary>
    public class NotificationReceivingManager : INotificationReceivingManager
    {
        private readonly List<Action<NotificationMessage>> _subscriptions = new List<Action<NotificationMessage>>();

        public NotificationReceivingManager(INotificationReceiver notificationReceiver)
        {
            notificationReceiver.RegisterFor<NotificationMessage>(OnMessageReceived);
        }

        public Guid ClientId => NotificationScope.GlobalInstanceGuid;

        public Task InitializeAsync() => Task.CompletedTask;

        public Task<IDisposable> SubscribeAsync<TNotification, TCategory>(NotificationSubscriptionRequest<TNotification, TCategory> request, CancellationToken cancellationToken = default)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            Action<NotificationMessage> subscription = message =>
            {
                if (message.Notification is TNotification notification
                    && request.Accepts(message.Category, message.PatientGuid, out var category))
                {
                    request.Handler(this, new NotificationEventArgs<TNotification, TCategory>(notification, category, message.TrackingId, request.PatientGuid));
                }
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return Task.FromResult<IDisposable>(new Subscription(() =>
            {
                lock (_subscriptions)
                {
                    _subscriptions.Remove(subscription);
                }
            }));
        }

        private void OnMessageReceived(NotificationMessage message)
        {
            List<Action<NotificationMessage>> subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToList();
            }
            foreach (var subscription in subscriptions)
                subscription(message);
        }

        private sealed class Subscription : IDisposable
        {
            private Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
        }
    }
}
