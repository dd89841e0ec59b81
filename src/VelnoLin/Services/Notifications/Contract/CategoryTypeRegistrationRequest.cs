using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Registers a notification type in a notification context (see NotificationContext).
    /// </summary>
    public class CategoryTypeRegistrationRequest
    {
        public CategoryTypeRegistrationRequest(string context, Type notificationType)
        {
            Context = context;
            NotificationType = notificationType ?? throw new ArgumentNullException(nameof(notificationType));
        }

        public string Context { get; }

        public Type NotificationType { get; }
    }
}
