namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    using System;

    /// <summary>
    /// The interface for a composite presentation event.
    /// </summary>
    public interface IFenterixEvent<TPayload>
    {
        /// <summary>
        /// Determines if an action is already subscribed
        /// </summary>
        /// <param name="subscriber">The action to check</param>
        bool Contains(Action<TPayload> subscriber);

        /// <summary>
        /// Publishes an event.
        /// </summary>
        /// <param name="payload">Payload to be published.</param>
        void Publish(TPayload payload);

        /// <summary>
        /// Subscribes an action to the event.
        /// </summary>
        /// <param name="action">Action to be invoked upon event publication.</param>
        /// <param name="threadOption">Execution option that determines how the action will be executed upon event publication.</param>
        /// <returns>Individual subscription token for the subscription to the event.</returns>
        IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption);

        /// <summary>
        /// Subscribes an action to the event with control over whether the subscriber reference should be held by a weak or strong
        /// reference.
        /// </summary>
        /// <param name="action">Action to be invoked upon event publication.</param>
        /// <param name="threadOption">Execution option that determines how the action will be executed upon event publication.</param>
        /// <param name="keepSubscriberReferenceAlive">If <see langword="false" />, a weak reference is held on the delegate's target object.</param>
        /// <returns>Individual subscription token for the subscription to the event.</returns>
        IFenterixSubscriptionToken Subscribe(
            Action<TPayload> action,
            FenterixThreadOption threadOption,
            bool keepSubscriberReferenceAlive
        );

        /// <summary>
        /// Subscribes an action that conforms with the supplied filter to the event with control over whether the subscriber reference
        /// should be held by a weak or strong reference.
        /// </summary>
        /// <param name="action">Action to be invoked when the event is published.</param>
        /// <param name="threadOption">Execution option that determines how the action will be executed upon event publication.</param>
        /// <param name="keepSubscriberReferenceAlive">If <see langword="false" />, a weak reference is held on the delegate's target.</param>
        /// <param name="filter">Filter to evaluate whether the action should be executed when the event is published.</param>
        /// <returns>Individual subscription token for the subscription to the event.</returns>
        IFenterixSubscriptionToken Subscribe(
            Action<TPayload> action,
            FenterixThreadOption threadOption,
            bool keepSubscriberReferenceAlive,
            Predicate<TPayload> filter
        );

        /// <summary>
        /// Removes a subscriber from the list
        /// </summary>
        /// <param name="subscriber">The subscriber to remove</param>
        void Unsubscribe(Action<TPayload> subscriber);
    }
}
