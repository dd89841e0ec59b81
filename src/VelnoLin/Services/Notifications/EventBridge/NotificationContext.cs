namespace VelnoLin.Services.Notifications.EventBridge
{
    /// <summary>
    /// The contexts in which notification types are registered and subscribed to.
    /// </summary>
    public static class NotificationContext
    {
        public const string Global = "Global";
        public const string Client = "Client";
        public const string Media = "Media";
        public const string PACSWeb = "PACSWeb";
        public const string ServerMessagingHub = "ServerMessagingHub";
        /// <summary>Notifications that stay within the process that publishes them.</summary>
        public const string LocalOnly = "LocalOnly";
    }
}
