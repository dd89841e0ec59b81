/*
 * Holds one client's pending notifications and the time they were last collected. Collecting
 * returns a copied list, empties the queue and renews the session, so a client stays alive only by
 * polling within the timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.NotificationService.Common
{
    internal class Session
    {
        private readonly TimeSpan _timeout;
        private DateTime _lastCollectTime;
        private readonly List<NotificationItem> _notifications = new List<NotificationItem>();

        public Session(Guid clientId, TimeSpan timeout)
        {
            _timeout = timeout;
            ClientId = clientId;
            _lastCollectTime = DateTime.Now;
        }

        public Guid ClientId { get; }
        public IEnumerable<object> CollectNotifications()
        {
            _lastCollectTime = DateTime.Now;
            var result = _notifications.Select(notificationContainer => notificationContainer.Notification).ToList();
            _notifications.Clear();
            return result;
        }

        /// <summary>
        /// Example: with a 30s timeout and the last collect at 10:00:00, the session counts as
        /// expired just after 10:00:30.
        /// </summary>
        public bool HasExpired => _lastCollectTime + _timeout < DateTime.Now;

        public void AddNotification(object notification, DateTime timestamp)
        {
            _notifications.Add(new NotificationItem(notification, timestamp));
        }
    }
}
