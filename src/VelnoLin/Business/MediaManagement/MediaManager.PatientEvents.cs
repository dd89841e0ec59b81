/*
 * Keeps a patient-scoped set of event subscriptions for the media manager: one method drops every
 * subscription in _patientRelatedSubscriptions, and the other registers media and finding handlers
 * keyed to a patient's Guid. Both methods share that one subscription collection, so subscriptions
 * added for a patient stay active until UnsubscribeAllAsync clears them.
 */
using static VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        #region Private Methods
        private async Task UnsubscribeFromCurrentPatientEvents(IPatientModel previousPatient)
        {
            // With no previous patient the collection is left untouched, even if it still holds
            // subscriptions.
            if (previousPatient is null)
                return;

            // Clears the whole collection at once, so it must not hold subscriptions meant to
            // outlive a patient change.
            await _patientRelatedSubscriptions.UnsubscribeAllAsync();
        }

        private async Task SubscribeEventsForCurrentPatient(IPatientModel currentPatient)
        {
            // With no current patient, no handlers are registered.
            if (currentPatient is null)
                return;

            //Media
            await _patientRelatedSubscriptions
              .SubscribeAsync<MediaDeletedEvent, MediaDeletedArgument>(OnMediaDeletedEventReceived,
                currentPatient.Guid,
                CancellationToken.None,
                FenterixThreadOption.PublisherThread)
              .ConfigureAwait(false);
            // Every registration passes CancellationToken.None and runs the handler on the
            // publisher's thread, so handlers execute synchronously within the publishing call.
            await _patientRelatedSubscriptions
              .SubscribeAsync<MediaHideEvent, MediaHideEventArgument>(OnMediaHideEventReceived,
                currentPatient.Guid,
                CancellationToken.None,
                FenterixThreadOption.PublisherThread)
              .ConfigureAwait(false);

            //Finding
            await _patientRelatedSubscriptions
              .SubscribeAsync<FindingCreatedEvent, FindingCreatedEventArgument>(OnFindingCreatedOrUpdated,
                currentPatient.Guid,
                CancellationToken.None,
                FenterixThreadOption.PublisherThread)
              .ConfigureAwait(false);

            // Created and modified findings share the OnFindingCreatedOrUpdated handler.
            await _patientRelatedSubscriptions
              .SubscribeAsync<FindingModifiedEvent, FindingModifiedEventArgument>(OnFindingCreatedOrUpdated,
                currentPatient.Guid,
                CancellationToken.None,
                FenterixThreadOption.PublisherThread)
              .ConfigureAwait(false);

            // Deletion gets its own handler, OnFindingDeleted, instead of the shared one.
            await _patientRelatedSubscriptions
              .SubscribeAsync<FindingDeletedEvent, FindingDeletedEventArgument>(OnFindingDeleted,
                currentPatient.Guid,
                CancellationToken.None,
                FenterixThreadOption.PublisherThread)
              .ConfigureAwait(false);
        }
        #endregion
    }
}
