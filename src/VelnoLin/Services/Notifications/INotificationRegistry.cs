using System;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// The notification types known to this process, each with its context (see
    /// EventBridge.NotificationContext).
    /// </summary>
    public interface INotificationRegistry
    {
        void Register(Type notificationType, string context);

        /// <summary>
        /// The context of a registered type; null for a type not registered.
        /// </summary>
        string GetContext(Type notificationType);
    }
}
