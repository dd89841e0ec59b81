namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    using System;

    /// <summary>
    /// The generic interface for a token that allows to identify a subscription.
    /// </summary>
    public interface IFenterixSubscriptionToken : IEquatable<IFenterixSubscriptionToken>
    {
        /// <summary>
        /// The underlying token is exposed as object so different event implementations can wrap
        /// their own token type.
        /// </summary>
        object AnyToken { get; }
    }
}
