using System;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Knows the notification types that this client sends and receives, and the state of its
    /// connection to the notification service.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Identifies this client; the notifications that it publishes carry it as their tracking id.
        /// </summary>
        Guid ClientGuid { get; }

        ConnectionState ConnectionState { get; }

        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Registers a notification type in the global context.
        /// </summary>
        void RegisterNotificationType(Type notificationType);

        void RegisterNotificationType(CategoryTypeRegistrationRequest registrationRequest);

        Task InitializeAsync();
    }
}
