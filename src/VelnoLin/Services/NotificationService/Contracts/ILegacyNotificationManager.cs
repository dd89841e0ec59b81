using System;
using System.Collections.Generic;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// Keeps the serialized notifications for the clients that poll the legacy notification service.
    /// </summary>
    public interface ILegacyNotificationManager
    {
        IEnumerable<string> CollectNotificationsForClient(Guid clientId);

        void Inform(string notification);
    }
}
