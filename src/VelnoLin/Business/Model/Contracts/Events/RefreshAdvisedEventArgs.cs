using VelnoLin.Business.Model.Contracts.ConnectionStateMonitor;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Provides information for the <see cref="DataIntegrityRefreshAdvisedEvent"/>.
    /// </summary>
    public class RefreshAdvisedEventArgs
    {
        /// <summary>
        /// Gets the source that fired the event.
        /// </summary>
        public DataIntegrityRefreshTriggerReason Reason { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshAdvisedEventArgs"/> class.
        /// </summary>
        /// <param name="reason">The reason.</param>
        public RefreshAdvisedEventArgs(DataIntegrityRefreshTriggerReason reason)
        {
            // Receivers can decide from the reason whether the refresh applies to them.
            Reason = reason;
        }
    }
}
