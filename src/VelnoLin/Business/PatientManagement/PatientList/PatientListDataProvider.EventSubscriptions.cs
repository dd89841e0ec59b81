/*
 * Registers this provider's patient change handlers and its data-integrity refresh handler with
 * the shared subscription holder, so that registration completes only once. Callers are serialized
 * by a mutex from that holder. The _subscribed flag is read and written only while the mutex is
 * held. Each handler is checked individually before subscribing, and every handler is delivered on
 * a background thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Events.Contracts;
using PatientCreatedEvent = VelnoLin.Business.PatientManagement.Contracts.Events.PatientCreatedEvent;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    public sealed partial class PatientListDataProvider : IPatientListDataProvider, IDataProvider<IPatientModel>, IDisposable
    {
        /// <summary>
        /// Subscribes the four patient event handlers and the refresh advice at most once per instance; later calls return
        /// early without touching the subscriptions.
        /// </summary>
        private async Task EnsureEventSubscriptions(CancellationToken cancellationToken)
        {
            // The using declaration keeps the mutex held until the method returns, so it covers
            // the flag check and all five subscribe calls. Cancellation is honored while waiting
            // for it.
            using var _ = await _subscriptions.AllocateMutexAsync(cancellationToken).ConfigureAwait(false);

            // Because the flag is read under the lock, a caller that waited on the mutex sees true
            // once an earlier caller has finished, and does not subscribe twice.
            if (_subscribed)
                return;

            // This per-handler check keeps a retry from adding a duplicate when an earlier attempt
            // subscribed some handlers and then threw or was cancelled.
            if (!_subscriptions.HasSubscription<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated))
                await _subscriptions.SubscribeAsync<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            if (!_subscriptions.HasSubscription<PatientCreatedEvent, PatientCreatedEventArgs>(OnPatientCreated))
                await _subscriptions.SubscribeAsync<PatientCreatedEvent, PatientCreatedEventArgs>(OnPatientCreated, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            if (!_subscriptions.HasSubscription<PatientRemovedEvent, PatientRemovedEventArgs>(OnPatientRemoved))
                await _subscriptions.SubscribeAsync<PatientRemovedEvent, PatientRemovedEventArgs>(OnPatientRemoved, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            if (!_subscriptions.HasSubscription<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange))
                await _subscriptions.SubscribeAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(OnPatientBulkChange, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            // If this last subscription throws, the flag below stays false.
            if (!_subscriptions.HasSubscription<DataIntegrityRefreshAdvisedEvent, RefreshAdvisedEventArgs>(OnRefreshAdvised))
                await _subscriptions.SubscribeAsync<DataIntegrityRefreshAdvisedEvent, RefreshAdvisedEventArgs>(OnRefreshAdvised, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

            // Set only after all five subscriptions succeed, so a cancelled or failing start
            // leaves the provider startable again.
            _subscribed = true;
        }
    }
}
