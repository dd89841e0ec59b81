using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Generic event which passes a payload to the subscriber.
    /// </summary>
    /// <typeparam name="TPayload">The type of message that will be passed to the subscriber when the event is published.</typeparam>
    public class FenterixEvent<TPayload> : FenterixEventBase, IFenterixEvent<TPayload>
    {
        /// <summary>
        /// Keyed weakly by each handler's Target, with the token, handler method and selection Guid
        /// stored alongside. When a target is collected, its stored callback unsubscribes the
        /// token, so subscriptions end along with their subscribers.
        /// </summary>
        private WeakMonitor<object, (FenterixSubscriptionToken token, MethodInfo sourceMethod, Guid? selectionGuid)> _weakMonitor =
            new WeakMonitor<object, (FenterixSubscriptionToken token, MethodInfo sourceMethod, Guid? selectionGuid)>();

        /// <summary>
        /// Is the process or the application domain being shut down?
        /// </summary>
        protected bool IsShuttingDown => Environment.HasShutdownStarted || AppDomain.CurrentDomain.IsFinalizingForUnload();

        #region FenterixEvent / CompositePresentationEvent
        
        /// <inheritdoc />
        public virtual bool Contains(Action<TPayload> subscriber) => ((CompositePresentationEvent<TPayload>)FenterixEventMapper.GetInstance().GetPrismEvent(this)).Contains(subscriber);

        /// <inheritdoc />        
        public virtual void Publish(TPayload payload)
        {
            ((CompositePresentationEvent<TPayload>)FenterixEventMapper.GetInstance().GetPrismEvent(this)).Publish(payload);
        }

        /// <inheritdoc />
        public virtual Task PublishAsync(TPayload payload, CancellationToken cancellationToken = default)
        {
            // The synchronous Publish runs on a thread-pool thread, so the returned task completes
            // once every synchronous Prism dispatch has returned.
            return Task.Run(() =>
            {
                Publish(payload);
            });
        }

        /// <summary>
        /// Subscribes on the publisher's thread.
        /// </summary>
        public IFenterixSubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, FenterixThreadOption.PublisherThread);

        /// <inheritdoc />        
        public virtual IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption)
        {
            // These overloads carry no selection, so trackers get Guid.Empty. The monitor,
            // however, stores a null selectionGuid, and TryResolveSubscriptionToken's default of
            // null is what matches it.
            OnSubscribing(Guid.Empty);

            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption)
            };

            // If the tracker notification or the monitor registration throws, the Prism
            // subscription is removed before rethrowing, so no subscription is left that nothing
            // tracks. OnSubscribing has already run and is not rolled back.
            try
            {
                OnSubscribed(Guid.Empty);
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <inheritdoc/>
        public virtual async Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, CancellationToken cancellationToken = default)
        {
            OnSubscribing(Guid.Empty);
            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption)
            };

            try
            {
                // ConfigureAwait(false) means the monitor registration and any rollback can run on
                // a thread-pool thread instead of the caller's context.
                await OnSubscribedAsync(Guid.Empty, cancellationToken).ConfigureAwait(false);                
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <inheritdoc />        
        public virtual IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            OnSubscribing(Guid.Empty);

            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption, keepSubscriberReferenceAlive)
            };

            try
            {
                OnSubscribed(Guid.Empty);
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <inheritdoc/>
        public virtual async Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, CancellationToken cancellationToken = default)
        {
            OnSubscribing(Guid.Empty);
            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption, keepSubscriberReferenceAlive)
            };

            try
            {
                await OnSubscribedAsync(Guid.Empty, cancellationToken).ConfigureAwait(false);
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <inheritdoc />        
        public virtual IFenterixSubscriptionToken Subscribe(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            OnSubscribing(Guid.Empty);

            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter)
            };

            // The token holds the filter strongly for as long as the token lives. Otherwise a
            // filter lambda that nothing else references could be collected while the subscription
            // is still active.
            token.AddStrongReference(filter);

            try
            {
                OnSubscribed(Guid.Empty);
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <inheritdoc/>
        public virtual async Task<IFenterixSubscriptionToken> SubscribeAsync(Action<TPayload> action, FenterixThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter, CancellationToken cancellationToken = default)
        {
            OnSubscribing(Guid.Empty);
            var prismEvent = FenterixEventMapper.GetInstance().GetPrismEvent(this);
            var token = new FenterixSubscriptionToken
            {
                PrismSubscriptionToken = ((CompositePresentationEvent<TPayload>)prismEvent).Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter)
            };

            token.AddStrongReference(filter);

            try
            {
                await OnSubscribedAsync(Guid.Empty, cancellationToken).ConfigureAwait(false);
                AddToSubscriptionMonitor(action, token);
            }
            catch
            {
                prismEvent.Unsubscribe(token.PrismSubscriptionToken);
                throw;
            }

            return token;
        }

        /// <summary>
        /// Deregister the subscriber, so it no longer receives event notifications.
        /// </summary>
        /// <param name="subscriber">The callback to deregister.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Lookup goes through the weak monitor, so only subscriptions made through this class
            // with no selection are found. A null result means nothing is removed.
            var token = TryResolveSubscriptionToken(subscriber);
            if (token is not null)
            {
                Unsubscribe(token);
                return;
            }

            // With no matching subscription, the call returns quietly. It only stops in the
            // debugger when the process or app domain is shutting down and a debugger is attached.
            if (IsShuttingDown && Debugger.IsAttached)
                Debugger.Break();
        }

        /// <summary>
        /// Deregister the subscriber, so it no longer receives event notifications.
        /// </summary>
        /// <param name="subscriber">The callback to deregister.</param>
        public virtual Task UnsubscribeAsync(Action<TPayload> subscriber, CancellationToken cancellationToken = default)
        {
            // Resolution here matches the synchronous Unsubscribe; a token that is found is handed
            // to the token-based overload.
            var token = TryResolveSubscriptionToken(subscriber);
            if (token is not null)
                return UnsubscribeAsync(token, cancellationToken);

            if (IsShuttingDown && Debugger.IsAttached)
                Debugger.Break();

            return Task.CompletedTask; // Subscriber not found
        }

        /// <summary>
        /// Unregisters any subscription of the <see cref="EventBase"/> with the given token.
        /// </summary>
        /// <param name="token">The subscription token.</param>
        public override void Unsubscribe(IFenterixSubscriptionToken token)
        {
            // The token must be an FenterixSubscriptionToken; any other implementation throws
            // InvalidCastException here.
            var _token = (FenterixSubscriptionToken)token;
            bool lockTaken = false;

            try
            {
                // IsActive is checked and cleared under the token's lock, so teardown runs at most
                // once per token. This holds even when an explicit unsubscribe races the weak
                // monitor's collection callback; repeat calls return with no effect.
                Monitor.Enter(_token, ref lockTaken);
                if (!_token.IsActive)
                    return;

                _token.IsActive = false;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_token);
            }

            // Teardown runs outside the lock: trackers are told first, then the Prism subscription
            // and the monitor entry are removed, then trackers are told it finished.
            OnUnsubscribing(Guid.Empty);
            FenterixEventMapper.GetInstance().GetPrismEvent(this).Unsubscribe(_token.PrismSubscriptionToken);
            // Removing the entry stops the monitor from calling Unsubscribe again when the target
            // is later collected. Even if it did, the IsActive check would make that call a no-op.
            RemoveFromSubscriptionMonitor(_token);
            OnUnsubscribed(Guid.Empty);
        }

        /// <inheritdoc />
        public virtual Task UnsubscribeAsync(IFenterixSubscriptionToken token, CancellationToken cancellationToken = default)
        {
            var _token = (FenterixSubscriptionToken)token;
            
            bool lockTaken = false;
            try
            {
                // Same once-only guard as the synchronous Unsubscribe; an already inactive token
                // yields a completed task.
                Monitor.Enter(_token, ref lockTaken);
                if (!_token.IsActive)
                    return Task.CompletedTask;

                _token.IsActive = false;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_token);
            }

            OnUnsubscribing(Guid.Empty);
            FenterixEventMapper.GetInstance().GetPrismEvent(this).Unsubscribe(_token.PrismSubscriptionToken);
            RemoveFromSubscriptionMonitor(_token);

            // Only the final tracker notification is asynchronous. By the time the caller awaits,
            // the Prism subscription and the monitor entry are already gone.
            return OnUnsubscribedAsync(Guid.Empty, cancellationToken);
        }
        #endregion FenterixEvent / CompositePresentationEvent        


        #region Event Tracking (FenterixEventBase, FenterixEventSubscriptionTracker)        

        /// <summary>
        /// Virtual method fired when subscription occurs.
        /// </summary>
        private protected virtual void OnSubscribing(Guid selectionGuid)
        {
        }

        /// <summary>
        /// Virtual method fired when unsubscribing occurs.
        /// </summary>
        private protected virtual void OnUnsubscribing(Guid selectionGuid)
        {
        }

        /// <summary>
        /// Awaitable form of <see cref="OnSubscribing"/> for the asynchronous subscribe paths; runs the same hook.
        /// </summary>
        private protected virtual Task OnSubscribingAsync(Guid selectionGuid, CancellationToken cancellationToken = default)
        {
            OnSubscribing(selectionGuid);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fires after successful subscription to the event.
        /// </summary>
        /// <param name="selectionGuid">The selection control associated with this event.</param>
        private protected virtual Task OnSubscribedAsync(Guid selectionGuid, CancellationToken cancellationToken = default)
        {
            // Every subscribe path tells the tracker for TPayload, so each subscription that
            // succeeds is counted once, whichever overload made it.
            return FenterixEventSubscriptionTracker<TPayload>.OnSubscribedAsync(selectionGuid, cancellationToken);
        }

        /// <summary>
        /// Fires after successful unsubscription to the event.
        /// </summary>
        /// <param name="selectionGuid">The selection control associated with this event.</param>
        private protected virtual Task OnUnsubscribedAsync(Guid selectionGuid, CancellationToken cancellationToken = default)
        {
            return FenterixEventSubscriptionTracker<TPayload>.OnUnsubscribedAsync(selectionGuid, cancellationToken);
        }

        /// <summary>
        /// Fires after successful unsubscription to the event.
        /// </summary>
        /// <param name="selectionGuid">The selection control associated with this event.</param>
        private protected virtual void OnUnsubscribed(Guid selectionGuid)
        {
            // Called only after the Prism subscription and the monitor entry are removed, so
            // trackers see the subscription as fully gone.
            FenterixEventSubscriptionTracker<TPayload>.OnUnsubscribed(selectionGuid);
        }

        /// <summary>
        /// Fires after successful subscription to the event.
        /// </summary>
        /// <param name="selectionGuid">The selection control associated with this event.</param>
        private protected virtual void OnSubscribed(Guid selectionGuid)
        {
            FenterixEventSubscriptionTracker<TPayload>.OnSubscribed(selectionGuid);
        }
        #endregion Event Tracking (FenterixEventBase, FenterixEventSubscriptionTracker)

        #region Subscription Monitor (_weakMonitor)
        /// <summary>
        /// Hooks the subscription to the handler's target object.<br/>
        /// When the target is collected, the subscription is unsubscribed.
        /// </summary>
        /// <param name="handler">The action of the subscription</param>
        /// <param name="token">The token of the subscription</param>
        /// <param name="selectionGuid">The selectionGuid assigned to the subscription</param>
        protected void AddToSubscriptionMonitor(Action<TPayload> handler, FenterixSubscriptionToken token, Guid? selectionGuid = null)
        {
            // The target is the weak key, and the tuple records the method and selectionGuid that
            // later lookups compare against. The callback ignores its parameter and unsubscribes
            // by the captured token.
            _weakMonitor.Add(handler.Target,
                parameter =>
                {
                    Unsubscribe(token);
                }, (token, handler.Method, selectionGuid));
        }

        /// <summary>
        /// Removes a subscription from the WeakMonitor, preventing its deconstructor from calling unsubscribe.
        /// </summary>
        /// <param name="handler">The handler to remove</param>
        protected void RemoveFromSubscriptionMonitor(Action<TPayload> handler, Guid? selectionGuid = null) => 
            _weakMonitor.Remove((target, parameter) => 
                target == handler.Target &&
                parameter.sourceMethod.Equals(handler.Method) &&
                parameter.selectionGuid == selectionGuid);

        /// <summary>
        /// Removes a subscription from the WeakMonitor, preventing its deconstructor from calling unsubscribe.
        /// </summary>
        /// <param name="token">The token of the subscription to remove</param>
        protected void RemoveFromSubscriptionMonitor(FenterixSubscriptionToken token) =>
            _weakMonitor.Remove((primary, parameter) => ReferenceEquals(parameter.token, token));

        /// <summary>
        /// Tries to resolve the token source's subscription to the handler.
        /// </summary>
        /// <param name="handler">The action of the subscription</param>
        /// <param name="selectionGuid">The selectionGuid assigned to the subscription</param>
        /// <returns></returns>
        protected FenterixSubscriptionToken TryResolveSubscriptionToken(Action<TPayload> handler, Guid? selectionGuid = null) =>
            _weakMonitor.Select(
                (target, parameter) =>
                    target == handler.Target &&
                    parameter.sourceMethod.Equals(handler.Method) &&
                    parameter.selectionGuid == selectionGuid,
                (target, parameter) => parameter.token)
            .FirstOrDefault();
        #endregion Subscription Monitor
    }
}
