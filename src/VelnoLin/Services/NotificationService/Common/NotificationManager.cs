/*
 * Keeps one notification queue per polling client and copies each informed notification into every
 * live queue. A client's queue is created on its first collect call, so it receives only
 * notifications informed after that call. Inform first drops sessions whose last collect is older
 * than the timeout. All access to the session list happens under a lock on that list.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Services.NotificationService.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.NotificationService.Common
{
    public class NotificationManager : INotificationSource, INotificationSender
    {
        private readonly TimeSpan _sessionTimeout;
        private readonly List<Session> _sessions = new List<Session>();

        public NotificationManager(TimeSpan sessionTimeout)
        {
            _sessionTimeout = sessionTimeout;
        }

        public IEnumerable<object> CollectNotificationsForClient(Guid clientId)
        {
            lock (_sessions)
            {
                var session = _sessions.FirstOrDefault(tmpSession => tmpSession.ClientId == clientId);
                if (session == null)
                {
                    session = new Session(clientId, _sessionTimeout);
                    _sessions.Add(session);
                }
                return session.CollectNotifications();
            }
        }

        public void Inform(object notification)
        {
            // When disabled, nothing is queued and expired sessions are not pruned either.
            if (!NotificationConfig.IsEnabled) return;

            lock (_sessions)
            {
                _sessions.RemoveAll(session => session.HasExpired);
                foreach (var session in _sessions)
                    session.AddNotification(notification, DateTime.Now);
            }
        }
    }
}
