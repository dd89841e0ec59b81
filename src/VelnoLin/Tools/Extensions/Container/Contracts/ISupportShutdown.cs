namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// this interface is used for components (e.g. modules) that need to be shutdown gracefully upon application shutdown
    /// </summary>
    public interface ISupportShutdown
    {
        /// <summary>
        /// Sends a note to the subscriber, that the application is going to shut-down.
        /// </summary>
        void BeginStopNotificationAndEvents();

        /// <summary>
        /// Sends a note to the subscriber, that the application is shutting down exactly now.
        /// </summary>
        void EndStopNotificationAndEvents();
    }
}
