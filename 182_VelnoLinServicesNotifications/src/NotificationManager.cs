using System;
using System.Threading.Tasks;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Registers the notification types of this client and follows its connection to the
    /// notification service through the receiver's communication events.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        private readonly INotificationRegistry _notificationRegistry;
        private ConnectionState _connectionState = ConnectionState.NotReady;

        public NotificationManager(INotificationRegistry notificationRegistry, INotificationReceiver notificationReceiver)
        {
            _notificationRegistry = notificationRegistry;
            notificationReceiver.CommunicationEstablished += () => SetConnectionState(ConnectionState.Connected);
            notificationReceiver.CommunicationLost += () => SetConnectionState(ConnectionState.Reconnecting);
        }

        public Guid ClientGuid => NotificationScope.GlobalInstanceGuid;

        public ConnectionState ConnectionState => _connectionState;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        public void RegisterNotificationType(Type notificationType) => _notificationRegistry.Register(notificationType, NotificationContext.Global);

        public void RegisterNotificationType(CategoryTypeRegistrationRequest registrationRequest) =>
            _notificationRegistry.Register(registrationRequest.NotificationType, registrationRequest.Context);

        /// <summary>
        /// The receiver is connected once it exists (a SignalR receiver connects in its
        /// constructor), so a manager that has not seen the connection fail counts as connected.
        /// </summary>
        public Task InitializeAsync()
        {
            if (_connectionState == ConnectionState.NotReady)
                SetConnectionState(ConnectionState.Connected);
            return Task.CompletedTask;
        }

        private void SetConnectionState(ConnectionState connectionState)
        {
            if (_connectionState == connectionState) return;
            _connectionState = connectionState;
            ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(connectionState));
        }
    }
}
