/*
 * Wraps the Prism CompositePresentationEvent returned by FenterixEventMapper and decides who
 * receives each payload by its EventTrigger. Patient-bound subscriptions, which carry a
 * patientSelectionGuid, skip UniversalNotificationSubscription payloads and need the payload to
 * match that guid. General subscriptions skip PatientRelatedNotificationSubscription payloads.
 * Each patient-bound subscribe runs the subscribing hook, registers with Prism, pins the filter on
 * the token, records the subscription in the monitor, then runs the subscribed hook. Unsubscribing
 * by action first resolves the token; unsubscribing by token detaches only once per token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// The payload constraint is what lets the filters read EventTrigger and call IsPatientRelated.
    /// </summary>
    public class SelectiveEvent<TPayload> : FenterixEvent<TPayload> where TPayload : ISelectiveEventPayload
    {

        #region Commom

        // new Subscribe to cover all non UI scenarios; easier and preserves any Thread association with subscriber
        public virtual IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Guid patientSelectionGuid)
        {
            // The hook runs before the Prism event is fetched. If it throws, no subscription is
            // registered.
            OnSubscribing(patientSelectionGuid);
            
            var p = FenterixEventMapper.GetInstance().GetPrismEvent(this);

            // A payload passes when its trigger is not UniversalNotificationSubscription and
            // IsPatientRelated(guid) gives true or null. For example, a
            // PatientRelatedNotificationSubscription payload for another patient that gives false
            // is dropped, and one that gives null is delivered.
            var filter = new Predicate<TPayload>(payload => IsExplicit(payload) && (payload.IsPatientRelated(patientSelectionGuid) ?? true));
            // The guid is kept on the token because the unsubscribe overloads read it back to pass
            // to their hooks.
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)p).Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter),
                PatientSelectionGuid = patientSelectionGuid
            };
            
            // this make for a reasonable level of guarantee that the 
            // pseudo wrapped prive subscription reference is alive (min for the life of the subscription)
            // with a max at the life of the subscriber
            // still dependent on the mechanics that the vanilla FireOnUiIrGiven invokation has access to an 
            // equivalant reference to the Prism SubscriptionToken 
            token.AddStrongReference(filter);

            // Recording happens only after the Prism subscription succeeded, so a failure inside
            // Prism's Subscribe leaves no monitor entry and skips OnSubscribed.
            AddToSubscriptionMonitor(action, token, patientSelectionGuid);
            
            OnSubscribed(patientSelectionGuid);
            return token;
        }

        /// <summary>
        /// Runs the same steps as Subscribe, except that the two hooks are awaited.
        /// ConfigureAwait(false) means the Prism registration and later steps may continue on a
        /// thread-pool thread.
        /// </summary>
        public virtual async Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Guid patientSelectionGuid, CancellationToken cancellationToken = default)
        {
            await OnSubscribingAsync(patientSelectionGuid, cancellationToken).ConfigureAwait(false);

            var p = FenterixEventMapper.GetInstance().GetPrismEvent(this);

            var filter = new Predicate<TPayload>(payload => IsExplicit(payload) && (payload.IsPatientRelated(patientSelectionGuid) ?? true));
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)p).Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter),
                PatientSelectionGuid = patientSelectionGuid
            };
            
            // this make for a reasonable level of guarantee that the 
            // pseudo wrapped prive subscription reference is alive (min for the life of the subscription)
            // with a max at the life of the subscriber
            // still dependent on the mechanics that the vanilla FireOnUiIrGiven invokation has access to an 
            // equivalant reference to the Prism SubscriptionToken 
            token.AddStrongReference(filter);

            AddToSubscriptionMonitor(action, token, patientSelectionGuid);

            await OnSubscribedAsync(patientSelectionGuid, cancellationToken).ConfigureAwait(false);
            return token;
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber, Guid patientSelectionGuid)
        {
            // The token is found from the action and guid pair, so a pair that was never
            // subscribed, or was already removed, resolves to null.
            var token = TryResolveSubscriptionToken(subscriber, patientSelectionGuid);
            if (token != null)
            {
                Unsubscribe(token);
                return;
            }
        
            // An unresolved subscriber is otherwise ignored without error. The debugger stops only
            // during shutdown and only when one is attached.
            if (IsShuttingDown && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }


        /// <summary>
        /// Returns the token overload's task directly, so the caller awaits the whole
        /// unsubscription, including the final hook.
        /// </summary>
        public virtual Task UnsubscribeAsync(Action<TPayload> subscriber, Guid patientSelectionGuid, CancellationToken cancellationToken = default)
        {
            var token = TryResolveSubscriptionToken(subscriber, patientSelectionGuid);
            if (token != null)
            {
                return UnsubscribeAsync(token, cancellationToken);
            }
            
            if (IsShuttingDown && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            return Task.CompletedTask;
        }

        public override void Unsubscribe(IFenterixSubscriptionToken token)
        {
            // The direct cast throws InvalidCastException for any other IFenterixSubscriptionToken
            // implementation. A null token gets through the cast, and lock then throws
            // ArgumentNullException.
            var localToken = (FenterixSubscriptionToken)token;

            // Checking and clearing IsActive under the token's own lock makes them one step. When
            // two threads race, only the first goes on to detach, and later calls return at once.
            lock(localToken)
            {
                if (!(localToken.IsActive))
                {
                    return;
                }

                localToken.IsActive = false;
            }

            var patientSelectionGuid = localToken.PatientSelectionGuid;

            // The hooks and the Prism detach run outside the lock, so they are never called while
            // the token is held.
            OnUnsubscribing(patientSelectionGuid);

            var p = FenterixEventMapper.GetInstance().GetPrismEvent(this);

            p.Unsubscribe(localToken.PrismSubscriptionToken);

            // Prism stops delivering first, then the monitor entry is dropped, and only then does
            // OnUnsubscribed run.
            RemoveFromSubscriptionMonitor(localToken);
            
            OnUnsubscribed(patientSelectionGuid);
        }

        /// <summary>
        /// Same order as Unsubscribe, but only the last hook is asynchronous. An already inactive
        /// token gives a completed task.
        /// </summary>
        public override Task UnsubscribeAsync(IFenterixSubscriptionToken token, CancellationToken cancellationToken = default)
        {
            var localToken = (FenterixSubscriptionToken)token;

            lock (localToken)
            {
                if (!localToken.IsActive)
                {
                    return Task.CompletedTask;
                }

                localToken.IsActive = false;
            }

            var patientSelectionGuid = localToken.PatientSelectionGuid;

            OnUnsubscribing(patientSelectionGuid);

            var p = FenterixEventMapper.GetInstance().GetPrismEvent(this);

            p.Unsubscribe(localToken.PrismSubscriptionToken);

            RemoveFromSubscriptionMonitor(localToken);

            return OnUnsubscribedAsync(patientSelectionGuid, cancellationToken);
        }

        #endregion


        #region General (non-selective) Subscriptions (calls through to the base subscription with the implicit filter)

        /// <summary>
        /// General subscriptions without a filter get IsImplicit, so they receive every payload
        /// except patient-related ones. This overload does not keep the subscriber alive.
        /// </summary>
        public override IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption)
        {
            return base.Subscribe(action, threadOption, false, IsImplicit);
        }

        public override Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, CancellationToken cancellationToken = default)
        {
            return base.SubscribeAsync(action, threadOption, false, IsImplicit, cancellationToken);
        }

        public override IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return base.Subscribe(action, threadOption, keepSubscriberReferenceAlive, IsImplicit);
        }

        public override Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, CancellationToken cancellationToken = default)
        {
            return base.SubscribeAsync(action, threadOption, keepSubscriberReferenceAlive, IsImplicit, cancellationToken);
        }
        #endregion

        #region General (Non-Selective) Subscription with Explicitly Selected Filter
        public override IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // IsImplicit is checked first, so with short-circuiting the caller's filter is never
            // called for PatientRelatedNotificationSubscription payloads. Any other trigger passes
            // only if the caller's filter returns true.
            var localFilter = new Predicate<TPayload>(payload => IsImplicit(payload) && filter(payload));
            return base.Subscribe(action, threadOption, keepSubscriberReferenceAlive, localFilter);
        }
        public override Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter, CancellationToken cancellationToken = default)
        {
            var localFilter = new Predicate<TPayload>(payload => IsImplicit(payload) && filter(payload));
            return base.SubscribeAsync(action, threadOption, keepSubscriberReferenceAlive, localFilter, cancellationToken);
        }
        #endregion

        #region Private Helpers Explicit/Implicit Subscription Filters
        /// <summary>
        /// This is true for every trigger except UniversalNotificationSubscription, which is
        /// reserved for general subscribers.
        /// </summary>
        private bool IsExplicit(TPayload payload)
        {
            return payload.EventTrigger != SelectiveEventTrigger.UniversalNotificationSubscription;
        }

        /// <summary>
        /// This is true for every trigger except PatientRelatedNotificationSubscription, which is
        /// reserved for patient-bound subscribers.
        /// </summary>
        private bool IsImplicit(TPayload payload)
        {
            return payload.EventTrigger != SelectiveEventTrigger.PatientRelatedNotificationSubscription;
        }
        #endregion
    }
}
