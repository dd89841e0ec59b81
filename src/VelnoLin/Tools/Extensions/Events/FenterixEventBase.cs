namespace VelnoLin.Tools.Extensions.Events
{
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Properties;

    /// <summary>
    /// An abstract class that all fenterix events will derive from <see cref="FenterixEvent{HelpTopic}"/>.
    /// This implementation maps prism events and delegats the implementation and abstracts it away.
    /// </summary>
    public abstract class FenterixEventBase : IFenterixEventBase
    {
        /// <summary>
        /// Not supported by class prism implemtnation.
        /// </summary>
        /// <param name="token">Not supported by class prism implemtnation.</param>
        /// <returns>Exception.</returns>
        public virtual bool Contains(IFenterixSubscriptionToken token)
        {
            // Events that can track subscriptions override this. In the base class any call
            // throws, so a caller gets an error instead of a misleading answer.
            throw new FenterixNotSupportedException(ExceptionResources.MethodNotSupportedByImplementation);
        }

        /// <summary>
        /// Not supported by class prism implemtnation.
        /// </summary>
        /// <param name="token">Not supported by class prism implemtnation.</param>
        public virtual void Unsubscribe(IFenterixSubscriptionToken token)
        {
            // Same rule as Contains: unless a derived event overrides this, unsubscribing by token
            // always throws.
            throw new FenterixNotSupportedException(ExceptionResources.MethodNotSupportedByImplementation);
        }
    }
}
