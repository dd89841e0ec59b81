/*
 * Keeps a per-Guid subscription count for one event type and tells registered handlers the new
 * count each time it changes. Callers register async and sync handler pairs against an owner in a
 * shared delegate collection. The subscribe and unsubscribe paths, each with a sync and an async
 * form, take a single-slot semaphore, adjust the count and then invoke every handler of the
 * matching kind. Subscribe paths undo their increment if cancellation or a handler throws. All
 * state is static, so each closed TEvent type gets its own register, semaphore and handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Tracks subscriptions to an event using handlers with either Async or Sync methods.
    /// </summary>
    /// <typeparam name="TEvent">The Event being tracked.</typeparam>
    public static class FenterixEventSubscriptionTracker<TEvent>
    {
        /// <summary>
        /// A semaphore is used rather than lock because the async paths await handlers while
        /// holding it, which lock does not allow.
        /// </summary>
        private static readonly SemaphoreSlim _mutex;
        /// <summary>
        /// Maps a selection Guid to its live subscription count; entries are removed on reaching
        /// zero, so any stored count is at least 1.
        /// </summary>
        private static readonly Dictionary<Guid, int> _subscriptionRegister;
        private static readonly WeakDelegateCollection _wdc;
        
        static FenterixEventSubscriptionTracker()
        {
            _mutex = new SemaphoreSlim(1); // only 1 thread can enter at a time.
            _subscriptionRegister = new Dictionary<Guid, int>();
            _wdc = new WeakDelegateCollection();
            GC.SuppressFinalize(_wdc);
        }

        /// <summary>
        /// Used to add subscription handlers to an event that is being tracked.
        /// </summary>
        /// <param name="owner">The one who owns the subscription handlers.</param>
        public static async Task AddSubscriptionHandlerAsync(object owner,
            EventSubscriptionHandlerAsync eventSubscriptionHandlerAsync,
            EventSubscriptionHandlerSync eventSubscriptionHandlerSync, CancellationToken cancellationToken = default)
        {
            // The try starts only after the wait succeeds, so a cancelled wait throws without
            // releasing a slot it never took.
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Catches a cancellation requested just as the semaphore was acquired, before any
                // handler is stored.
                cancellationToken.ThrowIfCancellationRequested();

                _wdc.Add(eventSubscriptionHandlerAsync, owner);
                _wdc.Add(eventSubscriptionHandlerSync, owner);
            }
            finally
            {
                _mutex.Release();
            }
        }

        /// <summary>
        /// Removes one or both subscription handlers that are associated for an owner.
        /// Typically this will be called once for an async handler and again for a sync handler.
        /// </summary>
        public static void RemoveSubscriptionHandler(object owner,
            EventSubscriptionHandlerAsync eventSubscriptionHandlerAsync,
            EventSubscriptionHandlerSync eventSubscriptionHandlerSync)
        {
            _wdc.Remove(eventSubscriptionHandlerAsync, owner);
            _wdc.Remove(eventSubscriptionHandlerSync, owner);
        }

        /// <summary>
        /// Increments the count before notifying async handlers, and like the sync path rolls it
        /// back if cancellation or a handler fails.
        /// </summary>
        internal static async Task OnSubscribedAsync(Guid selectionGuid, CancellationToken cancellationToken)
        {
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Incrementing first means handlers see the count after this subscription; a Guid
                // at 2 is notified with 3.
                IncrementSubscriptionCount(selectionGuid, out var newRegistrationCount);

                try
                {
                    // Checked after the increment so that cancellation goes through the catch
                    // below and the count is rolled back.
                    cancellationToken.ThrowIfCancellationRequested();

                    // All async handlers start together and are awaited as one task, so any
                    // failure surfaces here and triggers the rollback.
                    await Task.WhenAll(_wdc.GetDelegates<EventSubscriptionHandlerAsync>()
                        .Select(handler => handler(selectionGuid, newRegistrationCount, cancellationToken))).ConfigureAwait(false);
                }
                catch
                {
                    // Restores the count seen before this call, e.g. 3 back to 2, then rethrows
                    // the original exception.
                    DecrementSubscriptionCount(selectionGuid, out _);
                    throw;
                }
            }
            finally
            {
                _mutex.Release();
            }
        }

        internal static void OnSubscribed(Guid selectionGuid)
        {
            _mutex.Wait();

            try
            {
                IncrementSubscriptionCount(selectionGuid, out var newRegistrationCount);

                try
                {
                    _wdc.ForEach<EventSubscriptionHandlerSync>(handler => handler(selectionGuid, newRegistrationCount));
                }
                catch
                {
                    DecrementSubscriptionCount(selectionGuid, out _);
                    throw;
                }
            }
            finally
            {
                _mutex.Release();
            }
        }

        internal static async Task OnUnsubscribedAsync(Guid selectionGuid, CancellationToken cancellationToken = default)
        {
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Checked before decrementing, so a cancelled unsubscribe leaves the count
                // untouched.
                cancellationToken.ThrowIfCancellationRequested();

                DecrementSubscriptionCount(selectionGuid, out var newRegistrationCount);

                // Handlers get CancellationToken.None, so once the count has dropped, the caller's
                // token cannot cut the notification short.
                await Task.WhenAll(_wdc
                    .GetDelegates<EventSubscriptionHandlerAsync>()
                    .Select(handlerAsync => handlerAsync(selectionGuid, newRegistrationCount, CancellationToken.None))
                ).ConfigureAwait(false);
            }
            finally
            {
                _mutex.Release();
            }
        }

        internal static void OnUnsubscribed(Guid selectionGuid)
        {
            _mutex.Wait();
            try
            {
                DecrementSubscriptionCount(selectionGuid, out var newRegistrationCount);

                _wdc.ForEach<EventSubscriptionHandlerSync>(handler => handler(selectionGuid, newRegistrationCount));
            }
            finally
            {
                _mutex.Release();
            }
        }

        /// <summary>
        /// An existing entry is read, incremented and written back; a new Guid is stored as 1 and
        /// returns early.
        /// </summary>
        private static void IncrementSubscriptionCount(Guid selectionGuid, out int newRegistrationCount)
        {
            if (_subscriptionRegister.ContainsKey(selectionGuid))
                newRegistrationCount = _subscriptionRegister[selectionGuid] + 1;
            else
            {
                _subscriptionRegister.Add(selectionGuid, 1);
                newRegistrationCount = 1;
                return;
            }

            _subscriptionRegister[selectionGuid] = newRegistrationCount;
        }

        private static void DecrementSubscriptionCount(Guid selectionGuid, out int newRegistrationCount)
        {
            // An unknown Guid reports 0 and changes nothing, so extra unsubscribes never drive a
            // count below zero.
            if (!_subscriptionRegister.ContainsKey(selectionGuid))
            {
                newRegistrationCount = 0;
                return; // return if there are no subscribers for the selection.
            }

            // Removing the entry instead of storing 0 keeps the rule that a present key means at
            // least one subscriber.
            if (_subscriptionRegister[selectionGuid] == 1)
            {
                _subscriptionRegister.Remove(selectionGuid);
                newRegistrationCount = 0;
                return;
            }

            newRegistrationCount = _subscriptionRegister[selectionGuid] - 1;
            _subscriptionRegister[selectionGuid] = newRegistrationCount;
        }
    }
}
