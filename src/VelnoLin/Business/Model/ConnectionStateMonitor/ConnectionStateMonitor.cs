/*
 * Tracks the last known state of each connection type and lets callers wait, synchronously or
 * asynchronously, until a set of connections all reach given states. Start seeds the state table
 * and subscribes to state-change events; each event updates the table under the same lock that
 * guards the list of pending waiters, then completes every waiter whose conditions now hold.
 * Separately, refresh reasons are accumulated as flags and published as one data-integrity refresh
 * event once the LoggedIn connection is Connected.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.ConnectionStateMonitor;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.Model.ConnectionStateMonitor
{
    /// <inheritdoc cref="IConnectionStateMonitor" />
    public sealed class ConnectionStateMonitor : IConnectionStateMonitor
    {
        private readonly object _locker = new object();
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly WeakEventSubscriptionManager _subscriptions;
        /// <summary>
        /// Guarded by locking on itself; the pending waiter list is also protected by this same
        /// lock so a check and a registration cannot miss an update.
        /// </summary>
        private readonly IDictionary<ConnectionType, ConnectionState> _connectionStates = new Dictionary<ConnectionType, ConnectionState>();
        private readonly List<SynchronizationEntry> _synchronizationEntries = new List<SynchronizationEntry>();
        /// <summary>
        /// Pending refresh reasons combined with bitwise OR, guarded by _locker and cleared when
        /// published.
        /// </summary>
        private DataIntegrityRefreshTriggerReason _requestedRefresh;

        /// <summary>
        /// Creates a new instance of <see cref="ConnectionStateMonitor"/>.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator to listen for events.</param>
        public ConnectionStateMonitor(IFenterixEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _subscriptions = new WeakEventSubscriptionManager(this, eventAggregator);
        }

        /// <inheritdoc cref="IConnectionStateMonitor.Start" />
        public void Start(IDictionary<ConnectionType, ConnectionState> initialStates)
        {
            // A second Start while already subscribed returns here and leaves the existing states
            // untouched.
            if (_subscriptions.HasSubscription<ConnectionStateChangedEvent, ConnectionStateChangedEventArgument>(OnConnectionChanged))
                return;

            lock (_connectionStates)
            {
                _connectionStates.Clear();
                _connectionStates.AddRange(initialStates);
            }

            _subscriptions.Subscribe<ConnectionStateChangedEvent, ConnectionStateChangedEventArgument>(OnConnectionChanged);
        }

        /// <inheritdoc cref="IConnectionStateMonitor.GetConnectionState" />
        public ConnectionState GetConnectionState(ConnectionType connectionType)
        {
            lock (_connectionStates)
            {
                if (_connectionStates.TryGetValue(connectionType, out var state))
                    return state;

                // A connection type never seen in Start or an event reports the enum's default
                // value.
                return default;
            }
        }

        /// <inheritdoc cref="IConnectionStateMonitor.RequestDataIntegrityRefresh" />
        public void RequestDataIntegrityRefresh(DataIntegrityRefreshTriggerReason reason)
        {
            // Reasons accumulate rather than overwrite: a reason requested while logged out plus
            // PluginMessagingConnectionEstablished later are both carried in the single event
            // published after login.
            lock (_locker)
                _requestedRefresh |= reason;

            TryTriggerDataIntegrityRefresh();
        }

        /// <inheritdoc cref="IConnectionStateMonitor.WaitConnectionStateAsync" />
        public Task WaitConnectionStateAsync(ConnectionType connectionType, ConnectionState connectionState, CancellationToken cancellationToken = default)
        {
            return WaitConnectionStatesAsync(new[] { (connectionType, connectionState) }, cancellationToken);
        }

        /// <inheritdoc cref="IConnectionStateMonitor.WaitConnectionState" />
        public void WaitConnectionState(ConnectionType connectionType, ConnectionState connectionState, CancellationToken cancellationToken = default)
        {
            WaitConnectionStateAsync(connectionType, connectionState, cancellationToken).WaitAndUnwrapException();
        }

        /// <inheritdoc cref="IConnectionStateMonitor.WaitConnectionStatesAsync" />
        public async Task WaitConnectionStatesAsync(IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> states, CancellationToken cancellationToken = default)
        {
            // Materialized once so the same pairs are checked on every later event, even if the
            // caller's sequence is lazy or changes.
            states = states.ToArray();

            SynchronizationEntry synchronizationEntry;

            // Checking and registering inside one lock means an event handled by
            // OnConnectionChanged either happens before the check or sees the new entry.
            lock (_connectionStates)
            {
                if (CheckStates(states))
                    return;

                synchronizationEntry = new SynchronizationEntry
                {
                    TaskCompletionSource = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously),
                    States = states
                };

                _synchronizationEntries.Add(synchronizationEntry);
            }

            try
            {
                // Cancellation turns the awaited task canceled, so the await throws; the
                // registration is disposed when the wait ends either way.
                using var _ = cancellationToken.Register(() => synchronizationEntry.TaskCompletionSource.TrySetCanceled());

                await synchronizationEntry.TaskCompletionSource.Task.ConfigureAwait(false);
            }
            finally
            {
                // Removal happens on success, cancellation or failure, so completed entries are
                // not checked again.
                lock (_connectionStates)
                    _synchronizationEntries.Remove(synchronizationEntry);
            }
        }

        /// <inheritdoc cref="IConnectionStateMonitor.WaitConnectionStates" />
        public void WaitConnectionStates(IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> states, CancellationToken cancellationToken = default)
        {
            WaitConnectionStatesAsync(states, cancellationToken).WaitAndUnwrapException();
        }

        private bool CheckStates(IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> states)
        {
            lock (_connectionStates)
            {
                // Calling GetConnectionState re-enters the same lock, which Monitor allows on the
                // owning thread.
                return states.All(pair => GetConnectionState(pair.ConnectionType) == pair.ConnectionState);
            }
        }

        private void OnConnectionChanged(ConnectionStateChangedEventArgument args)
        {
            lock (_connectionStates)
            {
                _connectionStates[args.ConnectionType] = args.ConnectionState;

                // Iterates a snapshot so the list can change while entries are completed.
                var synchronizationEntries = _synchronizationEntries.ToArray();

                for (int i = 0; i < synchronizationEntries.Length; i++)
                {
                    var synchronizationEntry = synchronizationEntries[i];
                
                    if (CheckStates(synchronizationEntry.States))
                    {
                        // TrySetResult tolerates an entry already completed or canceled by an
                        // earlier event or its token.
                        synchronizationEntry.TaskCompletionSource.TrySetResult(null);
                    }
                }
            }

            // This runs outside the state lock; a LoggedIn connect flushes any reasons queued
            // while logged out.
            if (args.ConnectionType == ConnectionType.LoggedIn && args.ConnectionState == ConnectionState.Connected)
                TryTriggerDataIntegrityRefresh();
            else if (args.ConnectionType == ConnectionType.CloudPluginMessaging && args.ConnectionState == ConnectionState.Connected)
                RequestDataIntegrityRefresh(DataIntegrityRefreshTriggerReason.PluginMessagingConnectionEstablished);
        }

        private void TryTriggerDataIntegrityRefresh()
        {
            RefreshAdvisedEventArgs? tmpArgs = null;

            lock (_locker)
            {
                if (_requestedRefresh == DataIntegrityRefreshTriggerReason.None)
                    return;

                // Reasons stay queued until LoggedIn is Connected; the connect event then calls
                // this again.
                if (GetConnectionState(ConnectionType.LoggedIn) != ConnectionState.Connected)
                    return;

                tmpArgs = new RefreshAdvisedEventArgs(_requestedRefresh);

                // Cleared inside the lock so concurrent callers publish a given set of reasons
                // only once.
                _requestedRefresh = DataIntegrityRefreshTriggerReason.None;
            }

            // Publishing happens after releasing _locker so subscribers do not run while it is
            // held.
            if (tmpArgs is not null)
                _eventAggregator.GetEvent<DataIntegrityRefreshAdvisedEvent>().Publish(tmpArgs);
        }

        /// <summary>
        /// One pending wait: the state pairs that must all match and the task completed when they
        /// do.
        /// </summary>
        private sealed class SynchronizationEntry
        {
            public IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> States { get; set; } = default!;
            public TaskCompletionSource<object?> TaskCompletionSource { get; set; } = default!;
        }
    }
}
