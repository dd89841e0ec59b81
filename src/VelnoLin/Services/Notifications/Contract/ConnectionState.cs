using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The state of the connection between a notification manager and the notification service.
    /// </summary>
    public enum ConnectionState
    {
        NotReady,
        Connecting,
        Connected,
        Reconnecting,
        Closed
    }

    /// <summary>
    /// Tells of a change of the <see cref="ConnectionState"/>, with the error that caused it, if any.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState connectionState, Exception error = null)
        {
            ConnectionState = connectionState;
            Error = error;
        }

        public ConnectionState ConnectionState { get; }

        public Exception Error { get; }
    }
}
