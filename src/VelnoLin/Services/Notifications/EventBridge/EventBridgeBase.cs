using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Services.Notifications.EventBridge
{
    /// <summary>
    /// Base of the bridges that publish received notifications as events of the event aggregator.
    /// A mediation joins one event (with its argument type) to one notification type and category
    /// type: while it runs, the subscription that its factory makes for all patients (the factory
    /// gets null), and one for each patient that the event has subscribers for, hand the
    /// notifications to the bridge's handler.
    /// </summary>
    public abstract class EventBridgeBase : IEventBridge
    {
        private readonly INotificationReceivingManager _receivingManager;
        private readonly Dictionary<Type, IDisposable> _mediations = new Dictionary<Type, IDisposable>();

        protected EventBridgeBase(INotificationReceivingManager receivingManager)
        {
            _receivingManager = receivingManager ?? throw new ArgumentNullException(nameof(receivingManager));
        }

        public void Start() => StartAsync(CancellationToken.None).ObserveExceptions();

        public abstract Task StartAsync(CancellationToken cancellationToken = default);

        public abstract Task StopAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Starts the mediation; one that runs already is left as it is.
        /// </summary>
        protected async Task StartMediationAsync<TEvent, TEventArgs, TNotification, TCategory>(
            Func<Guid?, NotificationSubscriptionRequest<TNotification, TCategory>> createSubscriptionRequest, CancellationToken cancellationToken)
        {
            var key = typeof(Tuple<TEvent, TEventArgs, TNotification, TCategory>);
            lock (_mediations)
            {
                if (_mediations.ContainsKey(key)) return;
            }

            var subscription = await _receivingManager.SubscribeAsync(createSubscriptionRequest(null), cancellationToken).ConfigureAwait(false);
            // While the event has subscribers for a patient (the tracker tells their count), the mediation also holds a
            // subscription for that patient, whose notifications the bridge raises for them; the last one gone ends it.
            var patients = new Dictionary<Guid, Task<IDisposable>>();
            EventSubscriptionHandlerSync onSubscribers = (patientGuid, count) =>
            {
                lock (patients)
                {
                    if (patientGuid == Guid.Empty || count > 0 == patients.ContainsKey(patientGuid)) return;
                    if (count > 0)
                    {
                        patients.Add(patientGuid, _receivingManager.SubscribeAsync(createSubscriptionRequest(patientGuid)));
                    }
                    else
                    {
                        patients[patientGuid].Result.Dispose();
                        patients.Remove(patientGuid);
                    }
                }
            };
            EventSubscriptionHandlerAsync onSubscribersAsync = (patientGuid, count, _) => { onSubscribers(patientGuid, count); return Task.CompletedTask; };
            var mediation = new DisposableHandle(() =>
            {
                FenterixEventSubscriptionTracker<TEventArgs>.RemoveSubscriptionHandler(this, onSubscribersAsync, onSubscribers);
                subscription.Dispose();
                lock (patients) patients.Keys.ToList().ForEach(patientGuid => onSubscribers(patientGuid, 0));
            });
            await FenterixEventSubscriptionTracker<TEventArgs>.AddSubscriptionHandlerAsync(this, onSubscribersAsync, onSubscribers, cancellationToken).ConfigureAwait(false);
            lock (_mediations)
            {
                if (!_mediations.ContainsKey(key))
                {
                    _mediations.Add(key, mediation);
                    return;
                }
            }
            mediation.Dispose();
        }

        protected Task StopMediationAsync<TEvent, TEventArgs, TNotification, TCategory>(CancellationToken cancellationToken)
        {
            var key = typeof(Tuple<TEvent, TEventArgs, TNotification, TCategory>);
            IDisposable subscription;
            lock (_mediations)
            {
                if (_mediations.TryGetValue(key, out subscription))
                    _mediations.Remove(key);
            }
            subscription?.Dispose();
            return Task.CompletedTask;
        }
    }
}
