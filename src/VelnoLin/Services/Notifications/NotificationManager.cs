using System;
using System.Threading.Tasks;
using VelnoLin.Services.NotificationService.Client;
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
        private readonly INotificationReceiver _notificationReceiver;
        private ConnectionState _connectionState = ConnectionState.NotReady;

        public NotificationManager(INotificationRegistry notificationRegistry, INotificationReceiver notificationReceiver)
        {
            _notificationRegistry = notificationRegistry;
            _notificationReceiver = notificationReceiver;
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
        /// Takes the state that holds: a SignalR receiver connects in its constructor, before this
        /// manager hears its events, so its hub connection tells whether it is connected; an
        /// in-process receiver always is.
        /// </summary>
        public Task InitializeAsync()
        {
            if (_connectionState == ConnectionState.NotReady)
                SetConnectionState(!(_notificationReceiver is SignalrProxy proxy) || proxy.IsConnected ? ConnectionState.Connected : ConnectionState.Reconnecting);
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
