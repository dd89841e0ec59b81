/*
 * Turns finding notifications from the notification service into in-process aggregator events.
 * StartAsync gives the base class one request factory for each of the create, modify and delete
 * finding events. Each factory takes an optional patient selection GUID and builds a CRUD
 * subscription request bound to one Raise handler. When a notification arrives, the handler checks
 * its category, wraps the DTO, patient GUID and tracking id in the matching event argument, and
 * publishes it on the aggregator. StopAsync ends the same three mediations that StartAsync began.
 */
using VelnoLin.Business.FindingManagement.Contracts;
using static VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.FindingManagement
{
    /// <summary>
    /// The base class holds the receiving manager, and this class adds the aggregator used to
    /// republish events.
    /// </summary>
    public class FindingEventBridge : EventBridgeBase, IFindingEventBridge
    {
        /// <summary>
        /// Shared by all three handlers, which each fetch their event type from it whenever they
        /// publish.
        /// </summary>
        private readonly VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator _eventAggregator;

        public FindingEventBridge(INotificationReceivingManager receivingManager, VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator)
            : base(receivingManager)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Each mediation is awaited before the next starts, so created, modified and deleted are
        /// registered in that order. A cancellation or failure partway through leaves the earlier
        /// ones started.
        /// </summary>
        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            await StartMediationAsync<FindingCreatedEvent, FindingCreatedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(CreateFindingCreatedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await StartMediationAsync<FindingModifiedEvent, FindingModifiedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(CreateFindingModifiedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await StartMediationAsync<FindingDeletedEvent, FindingDeletedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(CreateFindingDeletedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// The generic arguments must match those used in StartAsync exactly, because they are the
        /// only thing passed that identifies which mediation to stop.
        /// </summary>
        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            await StopMediationAsync<FindingCreatedEvent, FindingCreatedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
            await StopMediationAsync<FindingModifiedEvent, FindingModifiedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
            await StopMediationAsync<FindingDeletedEvent, FindingDeletedEventArgument, Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory>(cancellationToken).ConfigureAwait(false);
        }

        private void RaiseFindingDeletedEvent(object sender, NotificationEventArgs<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> notificationEventArgs)
        {
            // The handler may also receive notifications of other categories, which it silently
            // drops. Without this check, a modify or delete notification could be published as a
            // deletion.
            if (notificationEventArgs.Category == CrudCategory.Delete)
            {
                // The trigger records how the subscription was scoped. A subscribed patient GUID,
                // such as one supplied by a patient-specific request, gives
                // PatientRelatedNotificationSubscription. A null GUID gives
                // UniversalNotificationSubscription.
                var eventArgument = new FindingDeletedEventArgument(notificationEventArgs.NotificationDto.Dto, 
                    notificationEventArgs.NotificationDto.PatientGuid, 
                    notificationEventArgs.TrackingId,
                    notificationEventArgs.SubscribedPatientGuid.HasValue ? Tools.Extensions.Events.SelectiveEventTrigger.PatientRelatedNotificationSubscription : Tools.Extensions.Events.SelectiveEventTrigger.UniversalNotificationSubscription);

                // Publishing happens on whatever thread the notification callback runs on, because
                // no dispatching is done here.
                _eventAggregator.GetEvent<FindingDeletedEvent>().Publish(eventArgument);
            }
        }

        private void RaiseFindingModifiedEvent(object sender, NotificationEventArgs<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> notificationEventArgs)
        {
            // Only Modify notifications become FindingModifiedEvent. The argument carries the same
            // four values as the delete and create paths.
            if (notificationEventArgs.Category == CrudCategory.Modify)
            {
                FindingModifiedEventArgument eventArgument = new FindingModifiedEventArgument(notificationEventArgs.NotificationDto.Dto,
                    notificationEventArgs.NotificationDto.PatientGuid,
                    notificationEventArgs.TrackingId,
                    notificationEventArgs.SubscribedPatientGuid.HasValue ? Tools.Extensions.Events.SelectiveEventTrigger.PatientRelatedNotificationSubscription : Tools.Extensions.Events.SelectiveEventTrigger.UniversalNotificationSubscription);

                _eventAggregator.GetEvent<FindingModifiedEvent>().Publish(eventArgument);
            }
        }

        private void RaiseFindingCreatedEvent(object sender, NotificationEventArgs<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> notificationEventArgs)
        {
            // Only Create notifications are published as FindingCreatedEvent.
            if (notificationEventArgs.Category == CrudCategory.Create)
            {
                FindingCreatedEventArgument eventArgument = new FindingCreatedEventArgument(notificationEventArgs.NotificationDto.Dto,
                    notificationEventArgs.NotificationDto.PatientGuid,
                    notificationEventArgs.TrackingId,
                    notificationEventArgs.SubscribedPatientGuid.HasValue ? Tools.Extensions.Events.SelectiveEventTrigger.PatientRelatedNotificationSubscription : Tools.Extensions.Events.SelectiveEventTrigger.UniversalNotificationSubscription);

                _eventAggregator.GetEvent<FindingCreatedEvent>().Publish(eventArgument);
            }
        }

        /// <summary>
        /// The three factories differ only in the handler they bind. The patient selection GUID is
        /// passed straight through, and null means no patient filter.
        /// </summary>
        private NotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> CreateFindingCreatedSubscriptionRequest(System.Guid? patientSelectionGuid)
        {
            // Binding RaiseFindingCreatedEvent here is what links this subscription to the created
            // event. Swapping handlers between factories would publish under the wrong event type,
            // or publish nothing because of the category check.
            return new CrudNotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification>(RaiseFindingCreatedEvent, patientSelectionGuid);
        }

        private NotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> CreateFindingModifiedSubscriptionRequest(System.Guid? patientSelectionGuid)
        {
            return new CrudNotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification>(RaiseFindingModifiedEvent, patientSelectionGuid);
        }

        private NotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification, CrudCategory> CreateFindingDeletedSubscriptionRequest(System.Guid? patientSelectionGuid)
        {
            return new CrudNotificationSubscriptionRequest<Data.Notifications.Dto.V1.Finding.FindingNotification>(RaiseFindingDeletedEvent, patientSelectionGuid);
        }
    }
}
