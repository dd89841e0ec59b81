namespace VelnoLin.Tools.Extensions.Events
{
    using VelnoLin.Tools.Extensions.Events.Contracts;

    /// <summary>
    /// Event aggregregator implementation which acts as a broker to hooking up event publishers to event subscribers.
    /// </summary>
    public class FenterixEventAggregator : IFenterixEventAggregator
    {
        /// <summary>
        /// Allows publishers and subscribers without dependence injection frameworks to easily access the shared event aggregator.
        /// </summary>
        /// <typeparam name="TEventType">The call type from which to retrieve the event.</typeparam>
        /// <returns>An event instance.</returns>
        public static TEventType StaticGetEvent<TEventType>() where TEventType : FenterixEventBase
        {
            // Both accessors use the same process-wide mapper, so a static caller and an injected
            // aggregator get the same event instance for a given type.
            return (TEventType)FenterixEventMapper.GetInstance().GetFenterixEvent<TEventType>();
        }

        /// <summary>
        /// Gets an event of the type specified.
        /// </summary>
        /// <typeparam name="TEventType">The type of the event it should retrieve.</typeparam>
        /// <returns>An instance of the event.</returns>
        public TEventType GetEvent<TEventType>() where TEventType : FenterixEventBase
        {
            // The cast holds because the mapper stores an instance created from TEventType itself
            // under that type's key.
            return (TEventType)FenterixEventMapper.GetInstance().GetFenterixEvent<TEventType>();
        }
    }
}
