/*
 * Wraps one notification string that the constructor sets and InnerNotification exposes read-only;
 * nothing here parses or changes it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelnoLin.Services.NotificationService.Legacy
{
    public class ClientNotificationWrapper
    {
        private readonly string _innerNotification;
        public string InnerNotification => _innerNotification;

        public ClientNotificationWrapper(string innerNotification)
        {
            _innerNotification = innerNotification;
        }
    }
}
