/*
 * Keeps one session per client id in a list that is shared by both methods and locked on every
 * access. A client's first CollectNotificationsForClient call creates its session with the
 * configured timeout. Inform removes sessions whose HasExpired is true, then adds the
 * notification, stamped with local time, to each remaining session. So a client sees only
 * notifications informed after its current session was created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.NotificationService.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.NotificationService.Legacy;

public class LegacyNotificationManager : ILegacyNotificationManager
{
    private readonly List<Session> _sessions;
    private readonly TimeSpan _sessionTimeout;
    private ILogger _logger;

    public LegacyNotificationManager(ILoggerService loggerService, TimeSpan sessionTimeout)
    {
        // A null loggerService leaves _logger null, and every use goes through ?., so logging is
        // then skipped.
        _logger = loggerService?.GetLogger(GetType());
        _sessionTimeout = sessionTimeout;
        _sessions = new List<Session>();
    }

    public IEnumerable<string> CollectNotificationsForClient(Guid clientId)
    {
        lock (_sessions)
        {
            var session = _sessions.FirstOrDefault(tmpSession => tmpSession.ClientId == clientId);

            // Creation happens inside the same lock as the lookup, so two concurrent calls cannot
            // add duplicate sessions for one client.
            if (session == null)
            {
                session = new Session(clientId, _sessionTimeout);
                _sessions.Add(session);
            }

            return session.CollectNotifications();
        }
    }

    public void Inform(string notification)
    {
        lock (_sessions)
        {
            // -- Remove timed out sessions.

            _sessions.RemoveAll(session => session.HasExpired);

            // -- Add notification to each active sessions.

            foreach (var session in _sessions)
            {
                session.AddNotification(notification, DateTime.Now);
            }
        }

        if (NotificationConfig.IsEnabled)
        {
            _logger?.Debug($"Inform: {NotificationLoggerHelper.GetNotificationInfoForLog(notification)}.");
        }
    }
}
