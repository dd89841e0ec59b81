using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.NotificationService.Legacy
{
    /// <summary>
    /// The notifications kept for one polling client; it expires when the client has not collected
    /// for longer than the timeout.
    /// </summary>
    internal class Session
    {
        private readonly TimeSpan _timeout;
        private readonly List<NotificationItem> _notifications = new List<NotificationItem>();
        private DateTime _lastCollectTime;

        public Session(Guid clientId, TimeSpan timeout)
        {
            ClientId = clientId;
            _timeout = timeout;
            _lastCollectTime = DateTime.Now;
        }

        public Guid ClientId { get; }

        public bool HasExpired => _lastCollectTime + _timeout < DateTime.Now;

        public IEnumerable<string> CollectNotifications()
        {
            _lastCollectTime = DateTime.Now;
            var result = _notifications.Select(item => item.Notification).ToList();
            _notifications.Clear();
            return result;
        }

        public void AddNotification(string notification, DateTime timeStamp)
        {
            _notifications.Add(new NotificationItem(notification, timeStamp));
        }
    }
}
