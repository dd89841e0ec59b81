namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Defines the <see cref="ConnectionStateChangedEvent"/> argument.
    /// </summary>
    public class ConnectionStateChangedEventArgument
    {
        /// <summary>
        /// Note the parameter order: the connection type comes first, then the state.
        /// </summary>
        public ConnectionStateChangedEventArgument(ConnectionType connectionType, ConnectionState connectionState, string message)
        {
            ConnectionState = connectionState;
            ConnectionType = connectionType;
            // Optional; may be null.
            Message = message;
        }

        /// <summary>
        /// Indicates the current connection state.
        /// </summary>
        public ConnectionState ConnectionState { get; }

        /// <summary>
        /// Indicates the connection type that has changed the state.
        /// </summary>
        public ConnectionType ConnectionType { get; }
        /// <summary>
        /// Contains an optional message that might be displayed to the user if the connection state changed to <see cref="ConnectionState.Disconnected"/>.
        /// </summary>
        public string Message { get; }
    }
}
