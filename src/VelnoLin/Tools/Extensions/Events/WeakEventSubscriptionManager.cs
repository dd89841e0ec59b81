using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Subscription manager able to use WeakReferencing etc.
    /// </summary>
    public sealed partial class WeakEventSubscriptionManager : IDisposable
    {
        #region Members

        /// <summary>
        /// Collection containing all subscriptions.
        /// </summary>
        Dictionary<SubscriptionKey, SubscriptionInfo> _subscriptions;

        /// <summary>
        /// Used EventAggregator... 
        /// </summary>
        readonly IFenterixEventAggregator _eventAggregator = null;

        /// <summary>
        /// Synchronization mutex.
        /// </summary>
        SemaphoreSlim _mutex = null;

        /// <summary>
        /// Owning object of the corresponding 'SubscriptionManager'.
        /// </summary>
        object _owner = null;

        #endregion


        #region Construction

        /// <summary>
        /// Creates the item...
        /// </summary>
        /// <param name="owner">Owning object of the subscription manager.</param>
        /// <param name="eventAggregator">Used subscription aggregator.</param>
        public WeakEventSubscriptionManager(object owner, IFenterixEventAggregator eventAggregator)
        {
            // The map key is the event type, the handler and the selection Guid, so the same
            // handler may appear once per event type and per selection.
            _subscriptions = new Dictionary<SubscriptionKey, SubscriptionInfo>();
            // The initial count is 1, so one holder at a time. This semaphore is separate from the
            // lock on _subscriptions, and the subscribe and unsubscribe methods never take it. A
            // second allocation on the same thread, before the first owner is disposed, blocks
            // because the semaphore is not reentrant.
            _mutex = new SemaphoreSlim(1);
            // The owner is stored only and is not used by the members shown here.
            _owner = owner;
            // The aggregator is not checked for null here. A null aggregator fails on the first
            // Subscribe or Unsubscribe that finds a match.
            _eventAggregator = eventAggregator;
        }

        #endregion


        #region Interface

        /// <summary>
        /// Allocates the internal non reentrant lock and returns an mutux owner
        /// for locking. Useful for large action where maybe several layers are
        /// involved.
        /// </summary>
        /// <returns>Returns an mutux owner handling the resource life time.</returns>
        public IDisposable AllocateMutex()
        {
            // This waits without a timeout. The returned owner must be disposed exactly once to
            // release the slot for the next caller.
            return MutexOwner.Allocate(_mutex);
        }

        /// <summary>
        /// Allocates the internal non reentrant lock and returns an mutux owner
        /// for locking. Useful for large action where maybe several layers are
        /// involved.
        /// </summary>
        /// <param name="cancellationToken">Can be used to cancel the allocation.</param>
        /// <returns>Returns an mutux owner handling the resource life time.</returns>
        public Task<IDisposable> AllocateMutexAsync(CancellationToken cancellationToken)
        {
            // If the token is canceled while waiting, WaitAsync throws OperationCanceledException
            // and no owner is created, so there is nothing to dispose.
            return MutexOwner.AllocateAsync(_mutex, cancellationToken);
        }

        /// <summary>
        /// Gets an information if there is already a subscription for the coresponding event. (Event type and handler to subscribe for)
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event. (Needed to type the handler)</typeparam>
        /// <param name="handler">Handler to subscribe for.</param>
        /// <param name="patientSelectionGuid">Patient selection to subscribe for. (To differentiate several subscriptions with the same handler)</param>
        /// <returns>Returns an information if there is already a subscription for the coresponding event.</returns>
        public bool HasSubscription<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid)
        {
            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = patientSelectionGuid };

            // Thread safe...
            lock (_subscriptions)
            {
                // Check the subscription...
                return _subscriptions.ContainsKey(key);
            }
        }

        /// <summary>
        /// Gets an information if there is already a subscription for the coresponding event. (Event type and handler to subscribe for)
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event. (Needed to type the handler)</typeparam>
        /// <param name="handler">Handler to subscribe for.</param>
        /// <returns>Returns an information if there is already a subscription for the coresponding event.</returns>
        public bool HasSubscription<TEvent, TPayload>(Action<TPayload> handler)
        {
            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = Guid.Empty };

            // Thread safe...
            lock (_subscriptions)
            {
                // Check the subscription...
                return _subscriptions.ContainsKey(key);
            }
        }

        /// <summary>
        /// Subscribes the given handler on the corresponding event type and also handles the unsubscribing if needed. 
        /// The method do also track already existing subscription on this 'SubscriptionManager' to handle multiple subscriptions.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which should be executed, if the event was triggered.</param>
        /// <param name="threadOption">Thread option used for the subscription.</param>
        public void Subscribe<TEvent, TPayload>(Action<TPayload> handler, FenterixThreadOption threadOption = FenterixThreadOption.BackgroundThread) where TEvent : FenterixEvent<TPayload>
        {
            // Get the internal event...
            var @event = _eventAggregator.GetEvent<TEvent>();

            // Subscribe...
            var token = @event.Subscribe(handler, threadOption, keepSubscriberReferenceAlive: false);

            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = Guid.Empty };
            // The hub subscription is made before the duplicate check. The closure keeps this
            // event and token, so UnsubscribeAll and Dispose can release the entry without
            // resolving the event type again.
            var value = new SubscriptionInfo() { Token = token, Unsubscribe = () => @event.Unsubscribe(token) };

            // Thread safe... 
            lock (_subscriptions)
            {
                // Check for already existing subscription...
                if (!_subscriptions.ContainsKey(key))
                    _subscriptions.Add(key, value);
                else
                {
                    // Release the hub subscription made above, since it is not tracked.
                    @event.Unsubscribe(token);
                    throw new InvalidOperationException($"The handler '{handler.Method.Name}' is already subscribed for {typeof(TEvent).Name}. Consider to use 'HasSubscription()' for checking first.");
                }
            }
        }

        /// <summary>
        /// Subscribes the given handler on the corresponding event type and also handles the unsubscribing if needed. 
        /// The method do also track already existing subscription on this 'SubscriptionManager' to handle multiple subscriptions.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which should be executed, if the event was triggered.</param>
        /// <param name="cancellationToken">Can be used to cancel the subscription.</param>
        /// <param name="threadOption">Thread option used for the subscription.</param>
        public async Task SubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, CancellationToken cancellationToken = default, FenterixThreadOption threadOption = FenterixThreadOption.BackgroundThread) where TEvent : FenterixEvent<TPayload>
        {
            // Get the internal event...
            var @event = _eventAggregator.GetEvent<TEvent>();

            // Subscribe...
            var token = await @event.SubscribeAsync(handler, threadOption, keepSubscriberReferenceAlive: false, cancellationToken).ConfigureAwait(false);

            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = Guid.Empty };
            // The closure keeps the awaited token and the resolved event, so the bulk release
            // needs no generic type information.
            var value = new SubscriptionInfo() { Token = token, Unsubscribe = () => @event.Unsubscribe(token) };

            // Thread safe... 
            lock (_subscriptions)
            {
                // Check for already existing subscription...
                if (!_subscriptions.ContainsKey(key))
                    _subscriptions.Add(key, value);
                else
                {
                    // Release the hub subscription made above, since it is not tracked.
                    @event.Unsubscribe(token);
                    throw new InvalidOperationException($"The handler '{handler.Method.Name}' is already subscribed for {typeof(TEvent).Name}. Consider to use 'HasSubscription()' for checking first.");
                }
            }
        }

        /// <summary>
        /// Subscribes the given handler on the corresponding selective event type and also handles the unsubscribing if needed. 
        /// The method do also track already existing subscription on this 'SubscriptionManager' to handle multiple subscriptions.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which should be executed, if the event was triggered.</param>
        /// <param name="patientSelectionGuid">Patient filter for the selective event subscription.</param>
        /// <param name="threadOption">Thread option used for the subscription.</param>
        public void Subscribe<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid, FenterixThreadOption threadOption = FenterixThreadOption.BackgroundThread) where TEvent : SelectiveEvent<TPayload> where TPayload : ISelectiveEventPayload
        {
            // Get the internal event...
            var @event = _eventAggregator.GetEvent<TEvent>();

            // Subscribe...
            var token = @event.Subscribe(handler, threadOption, keepSubscriberReferenceAlive: false, patientSelectionGuid);

            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = patientSelectionGuid };
            // The selective filter is already inside the token, so the release closure only needs
            // the event and the token.
            var value = new SubscriptionInfo() { Token = token, Unsubscribe = () => @event.Unsubscribe(token) };

            // Thread safe... 
            lock (_subscriptions)
            {
                // Check for already existing subscription...
                if (!_subscriptions.ContainsKey(key))
                    _subscriptions.Add(key, value);
                else
                {
                    // Release the hub subscription made above, since it is not tracked.
                    @event.Unsubscribe(token);
                    throw new InvalidOperationException($"The handler '{handler.Method.Name}' is already subscribed for {typeof(TEvent).Name}. Consider to use 'HasSubscription()' for checking first.");
                }
            }
        }

        /// <summary>
        /// Subscribes the given handler on the corresponding selective event type and also handles the unsubscribing if needed. 
        /// The method do also track already existing subscription on this 'SubscriptionManager' to handle multiple subscriptions.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which should be executed, if the event was triggered.</param>
        /// <param name="patientSelectionGuid">Patient filter for the selective event subscription.</param>
        /// <param name="cancellationToken">Can be used to cancel the subscription.</param>
        /// <param name="threadOption">Thread option used for the subscription.</param>
        public async Task SubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid, CancellationToken cancellationToken = default, FenterixThreadOption threadOption = FenterixThreadOption.BackgroundThread) where TEvent : SelectiveEvent<TPayload> where TPayload : ISelectiveEventPayload
        {
            // Get the internal event...
            var @event = _eventAggregator.GetEvent<TEvent>();

            // Subscribe...
            var token = await @event.SubscribeAsync(handler, threadOption, keepSubscriberReferenceAlive: false, patientSelectionGuid, cancellationToken).ConfigureAwait(false);

            // Get the internal key...
            var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = patientSelectionGuid };
            // This is the same release closure as in the other overloads, with the selective token
            // from the awaited subscribe.
            var value = new SubscriptionInfo() { Token = token, Unsubscribe = () => @event.Unsubscribe(token) };

            // Thread safe... 
            lock (_subscriptions)
            {
                // Check for already existing subscription...
                if (!_subscriptions.ContainsKey(key))
                    _subscriptions.Add(key, value);
                else
                {
                    // Release the hub subscription made above, since it is not tracked.
                    @event.Unsubscribe(token);
                    throw new InvalidOperationException($"The handler '{handler.Method.Name}' is already subscribed for {typeof(TEvent).Name}. Consider to use 'HasSubscription()' for checking first.");
                }
            }
        }

        /// <summary>
        /// Unsubscribes a certain subscription based on event type and handler.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which was assgined...</param>
        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> handler) where TEvent : FenterixEvent<TPayload>
        {
            // The event and token are copied out under the lock. The hub unsubscribe then runs
            // after the lock is left, so hub work never happens while _subscriptions is held.
            TEvent @event = null;
            IFenterixSubscriptionToken token = null;

            // Thread safe...
            lock (_subscriptions)
            {
                // Get the internal key...
                var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = Guid.Empty };

                // Try to get the info object...
                if (_subscriptions.TryGetValue(key, out var value))
                {
                    // Get the token...
                    @event = _eventAggregator.GetEvent<TEvent>();
                    // The token is read and the entry removed under one lock. A concurrent call
                    // for the same key then finds nothing, and the hub unsubscribe for this token
                    // runs at most once from here.
                    token = value.Token;

                    // Remove from subscription list...
                    _subscriptions.Remove(key);
                }
            }

            // Check if the subscription exists...
            if (token != null)
            {
                // Unsubscribe...
                @event?.Unsubscribe(token);
            }
        }

        /// <summary>
        /// Unsubscribes a certain subscription based on event type and handler.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which was assgined...</param>
        /// <param name="patientSelectionGuid">Patient filter for the selective event subscription.</param>
        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid) where TEvent : FenterixEvent<TPayload>
        {
            // The event and token are copied out under the lock, and the hub unsubscribe runs
            // outside it.
            TEvent @event = null;
            IFenterixSubscriptionToken token = null;

            // Thread safe...
            lock (_subscriptions)
            {
                // Get the internal key...
                var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = patientSelectionGuid };

                // Try to get the info object...
                if (_subscriptions.TryGetValue(key, out var value))
                {
                    // Get the token...
                    @event = _eventAggregator.GetEvent<TEvent>();
                    // The read and the removal happen together under the lock, so a second caller
                    // with the same key and selection cannot unsubscribe the same token again.
                    token = value.Token;

                    // Remove from subscription list...
                    _subscriptions.Remove(key);
                }
            }

            // Check if the subscription exists...
            if (token != null)
            {
                // Unsubscribe...
                @event?.Unsubscribe(token);
            }
        }

        /// <summary>
        /// Unsubscribes a certain subscription based on event type and handler.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which was assgined...</param>
        /// <param name="cancellationToken">Can be used to cancel the unsubscribe.</param>
        public Task UnsubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, CancellationToken cancellationToken = default) where TEvent : FenterixEvent<TPayload>
        {
            // The entry is removed synchronously under the lock. Only the hub unsubscribe is
            // returned as a task.
            TEvent @event = null;
            IFenterixSubscriptionToken token = null;

            // Thread safe...
            lock (_subscriptions)
            {
                // Get the internal key...
                var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = Guid.Empty };

                // Try to get the info object...
                if (_subscriptions.TryGetValue(key, out var value))
                {
                    // Get the token...
                    @event = _eventAggregator.GetEvent<TEvent>();
                    // The entry is already gone from the map before the returned task runs, so
                    // HasSubscription reports false at once, even if that task is still pending.
                    token = value.Token;

                    // Remove from subscription list...
                    _subscriptions.Remove(key);
                }
            }

            // Check if the subscription exists...
            if (token != null)
            {
                // Unsubscribe...
                return @event?.UnsubscribeAsync(token, cancellationToken);
            }

            // A handler that was never subscribed, or was already removed, is a no-op and returns
            // a completed task.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unsubscribes a certain subscription based on event type and handler.
        /// </summary>
        /// <typeparam name="TEvent">Type of the event.</typeparam>
        /// <typeparam name="TPayload">Payload of the event.</typeparam>
        /// <param name="handler">Handler which was assgined...</param>
        /// <param name="patientSelectionGuid">Patient filter for the selective event subscription.</param>
        /// <param name="cancellationToken">Can be used to cancel the unsubscripe.</param>
        public Task UnsubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid, CancellationToken cancellationToken = default) where TEvent : FenterixEvent<TPayload>
        {
            // The event and token are copied out under the lock so the asynchronous hub call can
            // start after the lock is released.
            TEvent @event = null;
            IFenterixSubscriptionToken token = null;

            // Thread safe...
            lock (_subscriptions)
            {
                // Get the internal key...
                var key = new SubscriptionKey() { EventType = typeof(TEvent), Handler = handler, PatientSelectionGuid = patientSelectionGuid };

                // Try to get the info object...
                if (_subscriptions.TryGetValue(key, out var value))
                {
                    // Get the token...
                    @event = _eventAggregator.GetEvent<TEvent>();
                    // The read and the removal happen together under the lock, so only one caller
                    // gets this token.
                    token = value.Token;

                    // Remove from subscription list...
                    _subscriptions.Remove(key);
                }
            }

            // Check if the subscription exists...
            if (token != null)
            {
                // Unsubscribe...
                return @event?.UnsubscribeAsync(token, cancellationToken);
            }

            // When the key, including the selection Guid, is unknown, nothing is done and a
            // completed task is returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Releases all resource of the corresponding item and unsubscribes all subscription.
        /// </summary>
        public void Dispose()
        {
            // No finalization needed...
            GC.SuppressFinalize(this);

            // Dispose...
            DisposeInternal();
        }

        /// <summary>
        /// Interal dispose pattern.
        /// </summary>
        void DisposeInternal()
        {
            // Thread safe...
            lock (_subscriptions)
            {
                // Process all unsubscribes...
                foreach (var subscription in _subscriptions)
                    subscription.Value.Unsubscribe();

                // Clear all...
                _subscriptions.Clear();
            }

            // Release...
            _mutex.Dispose();
        }

        /// <summary>
        /// Unsubscribes all subscriptions of the corresponding 'SubscriptionManager'.
        /// </summary>
        public void UnsubscribeAll()
        {
            // Thread safe... 
            lock (_subscriptions)
            {
                // Process all unsubscribes...
                foreach (var subscription in _subscriptions)
                    subscription.Value.Unsubscribe();

                // Clear the subscriptions...
                _subscriptions.Clear();
            }
        }

        /// <summary>
        /// Unsubscribes all subscriptions of the corresponding 'SubscriptionManager'.
        /// </summary>
        public Task UnsubscribeAllAsync()
        {
            // This runs the synchronous UnsubscribeAll on the thread pool. It takes the same lock
            // on _subscriptions, so it is ordered with the other calls only by that lock.
            return Task.Run(() => UnsubscribeAll());
        }

        #endregion


        #region Structures

        /// <summary>
        /// Unique subscription key.
        /// </summary>
        struct SubscriptionKey
        {
            /// <summary>
            /// Type of the event.
            /// </summary>
            public Type EventType
            {
                get { return _eventType; }
                set { _eventType = value; }
            }
            /// <summary>
            /// The struct has no Equals or GetHashCode override, so map lookups use the default
            /// ValueType field comparison of event type, handler and Guid.
            /// </summary>
            Type _eventType;

            /// <summary>
            /// Subscribed handler.
            /// </summary>
            public Delegate Handler
            {
                get { return _handler; }
                set { _handler = value; }
            }
            /// <summary>
            /// Delegates compare equal when they have the same method and the same target. Two
            /// separately created delegates for the same instance method therefore match the same
            /// key.
            /// </summary>
            Delegate _handler;

            /// <summary>
            /// Patient selection to subscribe for. (To differentiate several subscriptions 
            /// with the same handler)
            /// </summary>
            public Guid PatientSelectionGuid
            {
                get { return _patientSelectionGuid; }
                set { _patientSelectionGuid = value; }
            }
            /// <summary>
            /// Guid.Empty marks a non-selective subscription. A selective subscription made with
            /// Guid.Empty shares a key with the plain one for the same event type and handler.
            /// </summary>
            Guid _patientSelectionGuid;
        }

        /// <summary>
        /// Class for saving the subscription stati...
        /// </summary>
        sealed class SubscriptionInfo
        {
            /// <summary>
            /// Token of the subscription...
            /// </summary>
            public IFenterixSubscriptionToken Token
            {
                get { return _token; }
                set { _token = value; }
            }
            /// <summary>
            /// This is the token returned by the hub. Single unsubscribes pass it back to the event
            /// resolved from the aggregator.
            /// </summary>
            IFenterixSubscriptionToken _token;

            /// <summary>
            /// External callback for unsubscription...
            /// </summary>
            public Action Unsubscribe
            {
                get { return _unsubscribe; }
                set { _unsubscribe = value; }
            }
            /// <summary>
            /// This callback is invoked while the lock on _subscriptions is held, both in
            /// UnsubscribeAll and in dispose. If it throws, the loop stops and Clear is not
            /// reached.
            /// </summary>
            Action _unsubscribe;
        }

        #endregion


        #region MutexOwner

        /// <summary>
        /// Implementes an mutux owner for locking.
        /// </summary>
        partial class MutexOwner : IDisposable
        {
            /// <summary>
            /// Allocated mutex.
            /// </summary>
            object _mutex = null;

            private MutexOwner(SemaphoreSlim mutex)
            {
                _mutex = mutex;
            }

            /// <summary>
            /// Creates a mutex owner for synchronation lock.
            /// </summary>
            /// <param name="mutex">Mutex to use.</param>
            /// <returns>Returns a mutex owner.</returns>
            public static IDisposable Allocate(object mutex)
            {
                // Just wait...
                (mutex as SemaphoreSlim).Wait();

                // Create the owner..
                return new MutexOwner(mutex as SemaphoreSlim);
            }

            /// <summary>
            /// Creates a mutex owner for synchronation lock.
            /// </summary>
            /// <param name="mutex">Mutex to use.</param>
            /// <param name="cancellationToken">Cancellation token used to cancel the allocation.</param>
            /// <returns>Returns a mutex owner.</returns>
            public static async Task<IDisposable> AllocateAsync(object mutex, CancellationToken cancellationToken)
            {
                // Just wait...
                await (mutex as SemaphoreSlim).WaitAsync(cancellationToken).ConfigureAwait(false);

                // Create the owner..
                return new MutexOwner(mutex as SemaphoreSlim);
            }

            /// <summary>
            /// Default dispose pattern.
            /// </summary>
            public void Dispose()
            {
                (_mutex as SemaphoreSlim).Release();
            }
        }

        #endregion
    }
}
