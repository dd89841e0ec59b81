/*
 * Turns notifications received from the notification service into media-management events
 * published on the event aggregator. The constructor registers the notification DTO types with the
 * notification manager. StartAsync then starts one mediation per event, argument and notification
 * type set, handing each a factory that builds a Media-context subscription request bound to a
 * handler here, and StopAsync stops the same sets. Each handler copies fields from the
 * notification DTO into an event argument, often adding an origin flag computed from the tracking
 * id and a trigger chosen from the subscription's patient scope, then publishes it. The
 * anatomic-region handler also pushes changes into the media manager first.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.DoseAreaProductEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.EventBridge;
using VelnoLin.Data.Notifications.Dto.V1.Finding;
using VelnoLin.Data.Notifications.Dto.V1.Media;
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using MediaDeleteAction = VelnoLin.Data.Notifications.Dto.V1.Media.MediaDeleteAction;
using MediaDeleteNotification = VelnoLin.Data.Notifications.Dto.V1.Media.MediaDeleteNotification;
using MediaInsourcedNotification = VelnoLin.Data.Notifications.Dto.V1.Media.MediaInsourcedNotification;
using MediaMovedNotification = VelnoLin.Data.Notifications.Dto.V1.Media.MediaMovedNotification;

namespace VelnoLin.Business.MediaManagement.EventBridge
{
    /// <summary>
    /// This concrete class deals with conversion between External types and MediaManagement internal types
    /// </summary>
    public class MediaEventBridge : EventBridgeBase, IMediaEventBridge
    {
        #region Private fields
        /// <summary>
        /// Used only by the media-info handler, to log an error when a change other than LocalOnly
        /// arrives.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Every notification handler publishes its converted argument through this aggregator's
        /// typed events.
        /// </summary>
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// Called only from the anatomic-region handler, and only for changes not tagged with this
        /// client's ClientGuid.
        /// </summary>
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Kept so that the handlers can read ClientGuid at the moment a notification arrives, when
        /// they compare it with the notification's tracking id.
        /// </summary>
        private readonly INotificationManager _notificationManager;
        #endregion Private fields

        #region Contructor
        /// <summary>
        /// Registration uses the notificationManager parameter directly, so it does not depend on
        /// the order of the field assignments around it. The subscriptions themselves are only
        /// requested later, in StartAsync.
        /// </summary>
        public MediaEventBridge(INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager,
            ILoggerService loggerService, IFenterixEventAggregator eventAggregator, IMediaManager mediaManager) : base(notificationReceivingManager)
        {
            _notificationManager = notificationManager;

            // register supported notifications
            notificationManager.RegisterNotificationType(typeof(MediaHideNotification));
            notificationManager.RegisterNotificationType(typeof(MediaDeleteNotification));
            notificationManager.RegisterNotificationType(typeof(MediaMovedNotification));
            notificationManager.RegisterNotificationType(typeof(AnatomicRegionsChangedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaChangedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaInfoChangedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaAddedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaInsourcedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaSessionTitleChangedNotification));
            notificationManager.RegisterNotificationType(typeof(MediaSessionsPersistenceChangedNotification));

            // The logger is taken once here with this type as its category and reused by the
            // handlers.
            _logger = loggerService.GetLogger(typeof(MediaEventBridge));
            _eventAggregator = eventAggregator;
            _mediaManager = mediaManager;
        }
        #endregion Constructor

        #region EventBridgeBase overrides

        /// <summary>
        /// Start all necessary mediations for this bridge.
        /// </summary>
        /// <param name="cancellationToken">
        /// A token used to cancel a long running Task.
        /// </param>
        public override async Task StartAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // The mediations are started one after another, each awaited before the next begins,
            // and all share one cancellation token. Each call receives a factory method rather
            // than a finished request, so the base class can build the subscription for whatever
            // patient selection guid it supplies. When adding a notification, add its call here
            // and the matching stop call in StopAsync with identical type arguments.
            await StartMediationAsync<MediaHideEvent, MediaHideEventArgument, MediaHideNotification, string>
                (GetMediaHideNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaDeletedEvent, MediaDeletedArgument, MediaDeleteNotification, string>
                (GetMediaDeleteNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaMovedEvent, MediaMovedArgument, MediaMovedNotification, string>
                (GetMediaMovedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaChangedEvent, MediaChangedEventArgument, MediaChangedNotification, string>
                (GetMediaChangedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaInfoChangedEvent, MediaInfoChangedEventArgs, MediaInfoChangedNotification, string>
                (GetMediaInfoChangedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<AnatomicRegionChangedEvent, AnatomicRegionChangedEventArgs, AnatomicRegionsChangedNotification, string>
                (GetAnatomicRegionChangedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaAddedEvent, MediaAddedEventArgument, MediaAddedNotification, string>
                (GetMediaAddedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<MediaInsourcedEvent, MediaInsourcedEventArgument, MediaInsourcedNotification, string>
                (GetMediaInsourcedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<SessionEvents.MediaSessionPersistanceChangedEvent, SessionPersistanceChangedArgs, MediaSessionsPersistenceChangedNotification, string>
                (GetMediaSessionsPersistenceChangedNotificationSubs, cancellationToken).ConfigureAwait(false);

            await StartMediationAsync<SessionEvents.MediaSessionTitleChangedEvent, SessionTitleChangedArgs, MediaSessionTitleChangedNotification, string>
                (GetMediaSessionTitleChangedNotificationSubs, cancellationToken).ConfigureAwait(false);

            // The dose-area-product handler copies the DTO's fields into the argument one to one,
            // with no origin flag and no trigger.
            await StartMediationAsync<DoseAreaProductChangedEvent, DoseAreaProductChangedEventArgs, DoseAreaProductChangedNotification, string>
                (GetDoseAreaProductChangedNotificationSubs, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops all ongoing mediations for this bridge.
        /// </summary>
        /// <param name="cancellationToken">
        /// A token used to cancel a long running Task.
        /// </param>
        public override async Task StopAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Each stop call repeats the exact type arguments of its start call in StartAsync,
            // which is how the pairs correspond. The calls run sequentially in the same order as
            // they were started.
            await StopMediationAsync<MediaHideEvent, MediaHideEventArgument, MediaHideNotification, string>
                 (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<MediaDeletedEvent, MediaDeletedArgument, MediaDeleteNotification, string>
                (cancellationToken).ConfigureAwait(false); ;

            await StopMediationAsync<MediaMovedEvent, MediaMovedArgument, MediaMovedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<MediaChangedEvent, MediaChangedEventArgument, MediaChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<MediaInfoChangedEvent, MediaInfoChangedEventArgs, MediaInfoChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<AnatomicRegionChangedEvent, AnatomicRegionChangedEventArgs, AnatomicRegionsChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<MediaAddedEvent, MediaAddedEventArgument, MediaAddedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<MediaInsourcedEvent, MediaInsourcedEventArgument, MediaInsourcedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<SessionEvents.MediaSessionPersistanceChangedEvent, SessionPersistanceChangedArgs, MediaSessionsPersistenceChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<SessionEvents.MediaSessionTitleChangedEvent, SessionTitleChangedArgs, MediaSessionTitleChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);

            await StopMediationAsync<DoseAreaProductChangedEvent, DoseAreaProductChangedEventArgs, DoseAreaProductChangedNotification, string>
                (cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The published argument carries the DTO's media list and patient guid, the origin flag
        /// and the trigger. Example: a notification with a SubscribedPatientGuid and a tracking id
        /// other than ClientGuid publishes origin true with PatientRelatedNotificationSubscription.
        /// </summary>
        private void OnMediaHideNotificationReceived(object sender, NotificationEventArgs<MediaHideNotification, string> notificationArgs)
        {
            // As for the delete, the trigger depends on the subscription: through a patient-scoped
            // subscription only validated handlers react, otherwise the general ones do.
            _eventAggregator.GetEvent<MediaHideEvent>().Publish(new MediaHideEventArgument(notificationArgs.NotificationDto.MediaList,
                notificationArgs.NotificationDto.PatientGuid, WasSentFromAnotherClient(notificationArgs.TrackingId), notificationArgs.SubscribedPatientGuid.HasValue ?
                    SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        /// <summary>
        /// Maps the external delete action onto the internal deletion type. SoftDelete and
        /// ReversibleDelete both become Deleted, so receivers cannot tell them apart.
        /// IrreversibleDelete becomes DeletedPermanent, and Restore becomes Restored.
        /// </summary>
        private MediaDeletionType ConvertDeletionTypes(MediaDeleteAction deleteAction)
        {
            switch (deleteAction)
            {
                case MediaDeleteAction.SoftDelete:
                    return MediaDeletionType.Deleted;
                case MediaDeleteAction.ReversibleDelete:
                    return MediaDeletionType.Deleted;
                case MediaDeleteAction.IrreversibleDelete:
                    return MediaDeletionType.DeletedPermanent;
                case MediaDeleteAction.Restore:
                    return MediaDeletionType.Restored;
                default:
                    // Any action value outside the four cases throws, so a delete notification
                    // with such an action is never published.
                    throw new ArgumentOutOfRangeException(nameof(deleteAction), deleteAction, null);
            }
        }

        /// <summary>
        /// The deletion type is converted before publishing. An unknown action therefore throws out
        /// of this handler and publishes no event. Example: IrreversibleDelete from another client,
        /// with no subscribed patient, publishes DeletedPermanent, origin true and
        /// UniversalNotificationSubscription.
        /// </summary>
        private void OnMediaDeleteNotificationReceived(object sender, NotificationEventArgs<MediaDeleteNotification, string> notificationArgs)
        {
            // The trigger depends on the subscription. If the notification arrived through a
            // patient-scoped subscription, only validated handlers react. Otherwise all handlers
            // do.
            _eventAggregator.GetEvent<MediaDeletedEvent>().Publish(new MediaDeletedArgument(
                notificationArgs.NotificationDto.MediaList, notificationArgs.NotificationDto.PatientGuid,
                ConvertDeletionTypes(notificationArgs.NotificationDto.Action), WasSentFromAnotherClient(notificationArgs.TrackingId),
                notificationArgs.SubscribedPatientGuid != null && notificationArgs.SubscribedPatientGuid.HasValue ?
                    SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        private void OnMediaMovedNotificationReceived(object sender, NotificationEventArgs<MediaMovedNotification, string> notificationArgs)
        {
            // MediaBaseGuids is copied into a list for the argument. The argument carries both the
            // previous and the new patient and the origin flag, but no trigger.
            _eventAggregator.GetEvent<MediaMovedEvent>().Publish(new MediaMovedArgument(
                notificationArgs.NotificationDto.MediaBaseGuids.ToList(), notificationArgs.NotificationDto.PreviousPatient, notificationArgs.NotificationDto.NewPatient,
                WasSentFromAnotherClient(notificationArgs.TrackingId)));
        }

        /// <summary>
        /// The argument carries the single changed media guid, its patient, the origin flag, the
        /// trigger and the DTO's NewInfoDto.
        /// </summary>
        private void OnMediaChangedNotificationReceived(object sender, NotificationEventArgs<MediaChangedNotification, string> notificationArgs)
        {
            var mediaChangedNotificationDto = notificationArgs.NotificationDto;
            // As for the delete, the trigger is chosen from the subscription: the patient-scoped one
            // reaches validated handlers, the one for all patients the general ones.
            _eventAggregator.GetEvent<MediaChangedEvent>().Publish(
                new MediaChangedEventArgument(mediaChangedNotificationDto.MediaGuid, mediaChangedNotificationDto.PatientGuid,
                    WasSentFromAnotherClient(notificationArgs.TrackingId),
                    notificationArgs.SubscribedPatientGuid.HasValue ?
                        SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription, mediaChangedNotificationDto.NewInfoDto));
        }

        /// <summary>
        /// Only the change type and media guid are published. No origin flag or trigger is
        /// attached.
        /// </summary>
        private void OnMediaInfoChangedNotificationReceived(object sender, NotificationEventArgs<MediaInfoChangedNotification, string> notificationEventArgs)
        {
            // A LocalOnly change maps to ChangeDap, and every other TypeOfChange value maps to
            // ChangeTitle.
            var infoChangeType = notificationEventArgs.NotificationDto.TypeOfChange == MediaInfoChangeType.LocalOnly ?
                    MediaBase.MediaInfoChangeType.ChangeDap : MediaBase.MediaInfoChangeType.ChangeTitle;

            // The error is only logged. The ChangeTitle event is still published below.
            if (infoChangeType == MediaBase.MediaInfoChangeType.ChangeTitle)
                _logger.Error("MediaInfoNotification should only be received for Density Area Product changes, as everything elee is handled by MediaChanged!");

            // Example: TypeOfChange LocalOnly publishes ChangeDap with no log entry. Any other
            // value publishes ChangeTitle after the error is logged.
            _eventAggregator.GetEvent<MediaInfoChangedEvent>().Publish(
                new MediaInfoChangedEventArgs(notificationEventArgs.NotificationDto.MediaGuid, infoChangeType));
        }

        /// <summary>
        /// The media manager is updated for changes from other or unknown origins, and the event is
        /// published for every notification.
        /// </summary>
        private void OnAnatomicRegionsChanged(object sender, NotificationEventArgs<AnatomicRegionsChangedNotification, string> notificationEventArgs)
        {
            // One argument instance, holding the media guid, the new anatomic regions and a
            // constant true, is used both for the media manager call and for the published event.
            var tmpEventArgs = new AnatomicRegionChangedEventArgs(notificationEventArgs.NotificationDto.MediaGuid,
                                                                  notificationEventArgs.NotificationDto.AnatomicRegions, true);
            
            // The media manager is skipped only when the tracking id is present and equals
            // ClientGuid. Example: no tracking id, or one differing from ClientGuid, calls the
            // manager, while a matching one skips it.
            if (!notificationEventArgs.TrackingId.HasValue || !notificationEventArgs.TrackingId.Value.Equals(_notificationManager.ClientGuid))
            {
                _mediaManager.OnExternalAnatomicRegionChanged(tmpEventArgs);
            }

            // Publishing happens after the media manager call returns, so the manager has already
            // handled external changes when this line runs.
            _eventAggregator.GetEvent<AnatomicRegionChangedEvent>().Publish(tmpEventArgs);
        }

        /// <summary>
        /// The argument carries the DTO's media list, its patient guid, the origin flag and a
        /// trigger chosen the same way as in the other media handlers.
        /// </summary>
        private void OnMediaAddedNotificationReceived(object sender, NotificationEventArgs<MediaAddedNotification, string> notificationEventArgs)
        {
            // Added media reaches the handlers of the subscription's kind, as the delete does.
            var tmpEventArgs = new MediaAddedEventArgument(
                notificationEventArgs.NotificationDto.MediaList, notificationEventArgs.NotificationDto.PatientGuid,
                WasSentFromAnotherClient(notificationEventArgs.TrackingId), notificationEventArgs.SubscribedPatientGuid.HasValue ?
                    SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription);

            // The argument is built first and then published, with no other processing between the
            // two steps.
            _eventAggregator.GetEvent<MediaAddedEvent>().Publish(tmpEventArgs);
        }

        /// <summary>
        /// Only the DTO's RootMedia is forwarded, together with the patient guid, the origin flag
        /// and the subscription-based trigger.
        /// </summary>
        private void OnMediaInsourcedNotificationReceived(object sender, NotificationEventArgs<MediaInsourcedNotification, string> notificationArgs)
        {
            _eventAggregator.GetEvent<MediaInsourcedEvent>().Publish(new MediaInsourcedEventArgument(
                notificationArgs.NotificationDto.RootMedia,
                notificationArgs.NotificationDto.PatientGuid,
                WasSentFromAnotherClient(notificationArgs.TrackingId),
                notificationArgs.SubscribedPatientGuid.HasValue ?
                    SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        /// <summary>
        /// This session event reaches all handlers; the title change below, as the delete does,
        /// reaches those of the subscription's kind (its patient's, or all patients').
        /// </summary>
        private void OnMediaSessionPersistanceChanged(object sender, NotificationEventArgs<MediaSessionsPersistenceChangedNotification, string> notificationArgs)
        {
            // The trigger is fixed here and does not depend on SubscribedPatientGuid. The sending
            // station's name and the AffectsAvailableFunctionality flag are passed through, and no
            // origin flag is computed.
            _eventAggregator.GetEvent<SessionEvents.MediaSessionPersistanceChangedEvent>().Publish(new SessionPersistanceChangedArgs(
                notificationArgs.NotificationDto.PatientGuid, notificationArgs.NotificationDto.SessionGuid,
                notificationArgs.NotificationDto.SendingStationName, notificationArgs.NotificationDto.AffectsAvailableFunctionality,
                SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        /// <summary>
        /// The origin flag is not computed here. The sending station's name comes from the DTO, and
        /// the trigger follows whether SubscribedPatientGuid has a value.
        /// </summary>
        private void OnMediaSessionTitleChanged(object sender, NotificationEventArgs<MediaSessionTitleChangedNotification, string> notificationArgs)
        {
            _eventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>().Publish(new SessionTitleChangedArgs(
                notificationArgs.NotificationDto.PatientGuid, notificationArgs.NotificationDto.SessionGuid,
                notificationArgs.NotificationDto.SendingStationName,
                notificationArgs.NotificationDto.NewSessionTitle, notificationArgs.SubscribedPatientGuid.HasValue ?
                    SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription));
        }

        private void OnDoseAreaProductChanged(object sender, NotificationEventArgs<DoseAreaProductChangedNotification, string> notificationArgs)
        {
            // Fields are copied in constructor order, so any change to the argument's parameters
            // has to be mirrored here position by position.
            _eventAggregator.GetEvent<DoseAreaProductChangedEvent>().Publish(new DoseAreaProductChangedEventArgs(notificationArgs.NotificationDto.MediaGuid,
                                                                                                                 notificationArgs.NotificationDto.MediaId,
                                                                                                                 notificationArgs.NotificationDto.RootMediaId,
                                                                                                                 notificationArgs.NotificationDto.PatientId,
                                                                                                                 notificationArgs.NotificationDto.MediumCreationTimeStamp,
                                                                                                                 notificationArgs.NotificationDto.ExposureTime,
                                                                                                                 notificationArgs.NotificationDto.XRayTubeCurrent,
                                                                                                                 notificationArgs.NotificationDto.XRayTubeVoltage,
                                                                                                                 notificationArgs.NotificationDto.ClassicTakeType,
                                                                                                                 notificationArgs.NotificationDto.EffectiveDap,
                                                                                                                 notificationArgs.NotificationDto.EffectiveRegion,
                                                                                                                 notificationArgs.NotificationDto.EffectiveTakeType,
                                                                                                                 notificationArgs.NotificationDto.DentistFullName,
                                                                                                                 notificationArgs.NotificationDto.XgReasonString));
        }
        #endregion EventBridgeBase overrides

        #region Private methods
        /// <summary>
        /// Maps the notification's tracking id to the flag passed to every published argument. A
        /// null or empty tracking id gives null rather than false, so receivers can tell an unknown
        /// origin apart from a known one. With a tracking id, the result is true exactly when it
        /// differs from this client's ClientGuid. Example: a tracking id equal to ClientGuid gives false,
        /// any other id gives true, no id gives null.
        /// </summary>
        private bool? WasSentFromAnotherClient(Guid? trackingGuid)
        {
            // Example: with ClientGuid equal to A, a tracking id of A gives false, a tracking id
            // of B gives true, and a null tracking id gives null. Because the check is on HasValue
            // alone, Guid.Empty is still compared with ClientGuid.
            return trackingGuid != null && trackingGuid.HasValue ? trackingGuid.Value != _notificationManager.ClientGuid : (bool?)null;
        }
        #endregion Private methods

        #region EventBridgeBase overrides

        /// <summary>
        /// Each factory below builds a request in NotificationContext.Media that binds its handler
        /// and passes patientSelectionGuid through unchanged. The handlers then read
        /// SubscribedPatientGuid from the arguments they receive.
        /// </summary>
        private NotificationSubscriptionRequest<MediaHideNotification, string> GetMediaHideNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaHideNotification>(NotificationContext.Media,
                OnMediaHideNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Used by StartAsync to subscribe delete notifications, which are routed to the delete
        /// handler.
        /// </summary>
        private NotificationSubscriptionRequest<MediaDeleteNotification, string> GetMediaDeleteNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaDeleteNotification>(NotificationContext.Media,
                 OnMediaDeleteNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Moves subscribe in the Media context like the others, so they are also scoped by
        /// patientSelectionGuid when one is given.
        /// </summary>
        private NotificationSubscriptionRequest<MediaMovedNotification, string> GetMediaMovedNotificationSubs(Guid? patientSelectionGuid) =>
                    new CategoryNotificationSubscriptionRequest<MediaMovedNotification>(NotificationContext.Media, OnMediaMovedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Binds media-changed notifications to the handler that forwards NewInfoDto.
        /// </summary>
        private NotificationSubscriptionRequest<MediaChangedNotification, string> GetMediaChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaChangedNotification>(NotificationContext.Media,
                OnMediaChangedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Binds media-info notifications to the handler that maps LocalOnly to ChangeDap.
        /// </summary>
        private NotificationSubscriptionRequest<MediaInfoChangedNotification, string> GetMediaInfoChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaInfoChangedNotification>(NotificationContext.Media,
                OnMediaInfoChangedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Binds anatomic-region notifications to the handler that also updates the media manager.
        /// </summary>
        private NotificationSubscriptionRequest<AnatomicRegionsChangedNotification, string> GetAnatomicRegionChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<AnatomicRegionsChangedNotification>(NotificationContext.Media,
                OnAnatomicRegionsChanged, patientSelectionGuid);

        /// <summary>
        /// Binds added-media notifications to their handler.
        /// </summary>
        private NotificationSubscriptionRequest<MediaAddedNotification, string> GetMediaAddedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaAddedNotification>(NotificationContext.Media, OnMediaAddedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// Binds insourced-media notifications to the handler that forwards RootMedia.
        /// </summary>
        private NotificationSubscriptionRequest<MediaInsourcedNotification, string> GetMediaInsourcedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaInsourcedNotification>(NotificationContext.Media, OnMediaInsourcedNotificationReceived, patientSelectionGuid);

        /// <summary>
        /// This subscription may be patient-scoped, yet its handler always publishes
        /// UniversalNotificationSubscription.
        /// </summary>
        private NotificationSubscriptionRequest<MediaSessionsPersistenceChangedNotification, string> GetMediaSessionsPersistenceChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaSessionsPersistenceChangedNotification>(NotificationContext.Media,
                OnMediaSessionPersistanceChanged, patientSelectionGuid);

        /// <summary>
        /// Binds session-title notifications to the handler whose trigger follows
        /// SubscribedPatientGuid.
        /// </summary>
        private NotificationSubscriptionRequest<MediaSessionTitleChangedNotification, string> GetMediaSessionTitleChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<MediaSessionTitleChangedNotification>(NotificationContext.Media,
                OnMediaSessionTitleChanged, patientSelectionGuid);

        /// <summary>
        /// Binds dose-area-product notifications to the handler that copies every DTO field into
        /// the argument.
        /// </summary>
        private NotificationSubscriptionRequest<DoseAreaProductChangedNotification, string> GetDoseAreaProductChangedNotificationSubs(Guid? patientSelectionGuid) =>
            new CategoryNotificationSubscriptionRequest<DoseAreaProductChangedNotification>(NotificationContext.Media,
                OnDoseAreaProductChanged, patientSelectionGuid);
        #endregion EventBridgeBase overrides
    }
}
