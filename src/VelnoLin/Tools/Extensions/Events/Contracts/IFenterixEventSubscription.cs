namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    using System;

    /// <summary>
    /// The interface of <see cref="EventSubscription"/>.
    /// </summary>
    public interface IFenterixEventSubscription
    {
        /// <summary>
        /// Gets the subscription token.
        /// </summary>
        /// <value>The subscription token.</value>
        IFenterixSubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Returns the Execution Strategy to invoke the target.
        /// </summary>
        /// <returns>An <see cref="Action{T}"/> delegate.</returns>
        Action<object[]> GetExecutionStrategy();
    }
}
