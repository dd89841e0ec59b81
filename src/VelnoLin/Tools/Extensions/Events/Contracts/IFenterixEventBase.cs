namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <summary>
    /// The interface of <see cref="FenterixEventBase"/>
    /// </summary>
    public interface IFenterixEventBase
    {
        /// <summary>
        /// Determines if a specific token is present on the subscribers list
        /// </summary>
        bool Contains(IFenterixSubscriptionToken token);

        /// <summary>
        /// Removes a subscriber from the list by a token
        /// </summary>
        /// <param name="token">The token returned at subscription time</param>
        void Unsubscribe(IFenterixSubscriptionToken token);
    }
}
