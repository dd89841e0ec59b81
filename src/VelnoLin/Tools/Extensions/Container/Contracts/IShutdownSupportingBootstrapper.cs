namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// extends <see cref="IFenterixBootstrapper"/> so that the interested parties can be notified of a shutdown of the application
    /// </summary>
    public interface IShutdownSupportingBootstrapper
    {
        /// <summary>
        /// The container is passed so the bootstrapper can reach the components to notify. The
        /// Begin and End calls mirror the two phases in ISupportShutdown.
        /// </summary>
        void BeginStopNotificationAndEvents(IFenterixContainer container);

        void EndStopNotificationAndEvents(IFenterixContainer container);
    }
}
