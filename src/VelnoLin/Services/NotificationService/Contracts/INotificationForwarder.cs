using System;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// Hands serialized notifications between the legacy (polled) notification service and the
    /// current one.
    /// </summary>
    public interface INotificationForwarder
    {
        event Action<string> LegacyNotificationReceived;

        event Action<string> S4NotificationReceived;

        void ForwardLegacyToS4Notifications(string notification);

        void ForwardS4NotificationToLegacy(string notification);
    }
}
