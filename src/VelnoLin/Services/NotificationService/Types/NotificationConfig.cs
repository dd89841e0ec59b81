namespace VelnoLin.Services.NotificationService.Types
{
    /// <summary>
    /// Switches of the notification service for this process: when disabled, no notification is
    /// sent or handed on.
    /// </summary>
    public static class NotificationConfig
    {
        public static bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Whether the SignalR clients write a trace of their connection to a file.
        /// </summary>
        public static bool IsClientSideTracingEnabled { get; set; }
    }
}
