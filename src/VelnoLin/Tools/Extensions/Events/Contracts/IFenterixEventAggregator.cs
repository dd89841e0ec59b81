namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <summary>
    /// The interface for <see cref="FenterixEventAggregator"/>.
    /// </summary>
    public interface IFenterixEventAggregator
    {
        /// <summary>
        /// Add or return an instance of the event type specified.
        /// </summary>
        /// <typeparam name="TEventType">The type of event to get.</typeparam>
        /// <returns>An instance of <typeparamref name="TEventType"/> that is unique per aggregator.</returns>
        TEventType GetEvent<TEventType>() where TEventType : FenterixEventBase;
    }
}
