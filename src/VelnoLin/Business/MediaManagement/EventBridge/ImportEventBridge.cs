/*
 * Turns four kinds of import notifications from the notification service into in-process events on
 * the event aggregator. The constructor registers the four notification types. StartAsync passes
 * the base class one factory per type, and each factory builds a subscription request bound to its
 * handler. StopAsync stops the same four mediations in the same order. Each handler reads the
 * notification DTO and publishes a matching payload. Three of the handlers first work out whether
 * the notification or the original request came from another station, and when the request came
 * from this machine they ask the media manager for a snapshot.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Data.Notifications.Dto.V1.Import;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.EventBridge;

namespace VelnoLin.Business.MediaManagement.EventBridge
{
    /// <inheritdoc cref="IImportEventBridge"/>
    public class ImportEventBridge : EventBridgeBase, IImportEventBridge
    {
        /// <summary>
        /// Created once from the logger service in the constructor and shared by every handler.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Every handler publishes its result through this aggregator.
        /// </summary>
        private readonly IFenterixEventAggregator _eventAggregator;
        /// <summary>
        /// May be null; the three snapshot calls use the null-conditional operator, so with a null
        /// manager they are skipped rather than throwing.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Registers all four notification types before StartAsync can subscribe to them; nothing
        /// here subscribes yet.
        /// </summary>
        public ImportEventBridge(INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager, ILoggerService loggerService, IFenterixEventAggregator eventAggregator, IMediaManager mediaManager) : base(notificationReceivingManager)
        {
            notificationManager.RegisterNotificationType(typeof(MediaImportedNotification));
            notificationManager.RegisterNotificationType(typeof(AcquisitionCompletedNotification));
            notificationManager.RegisterNotificationType(typeof(ExposureCreatedNotification));
            notificationManager.RegisterNotificationType(typeof(TempImportFilesAvailableNotification));
            _logger = loggerService.GetLogger(typeof(ImportEventBridge));
            _eventAggregator = eventAggregator;
            // A null media manager is only logged, not rejected, so the bridge still publishes
            // events without taking snapshots.
            if (mediaManager == null) _logger.Error("injected mediaManager is null");
            _mediaManager = mediaManager;
        }

        /// <summary>
        /// The four mediations start one after another. If one of them throws, the later ones are
        /// not started. The generic arguments pair each aggregator event and payload type with its
        /// notification type, and the string matches the second type argument of
        /// NotificationEventArgs that the handlers receive.
        /// </summary>
        public override async Task StartAsync(CancellationToken cancellationToken = default)
        {
            await this.StartMediationAsync<MediaImportedEvent, MediaImportInfo, MediaImportedNotification, string>(CreateMediaImportedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await this.StartMediationAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo, AcquisitionCompletedNotification, string>(CreateAcquisitionCompletedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await this.StartMediationAsync<ExposureCreatedEvent, ExposureCreatedInfo, ExposureCreatedNotification, string>(CreateExposureCreatedSubscriptionRequest, cancellationToken).ConfigureAwait(false);
            await this.StartMediationAsync<TempImportFilesAvailableEvent, TempImportPath, TempImportFilesAvailableNotification, string>(CreateTempImportFilesAvailableSubscriptionRequest, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops the mediations in the same order StartAsync began them; a throw here leaves the
        /// remaining ones running.
        /// </summary>
        public override async Task StopAsync(CancellationToken cancellationToken = default)
        {
            await this.StopMediationAsync<MediaImportedEvent, MediaImportInfo, MediaImportedNotification, string>(cancellationToken).ConfigureAwait(false);
            await this.StopMediationAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo, AcquisitionCompletedNotification, string>(cancellationToken).ConfigureAwait(false);
            await this.StopMediationAsync<ExposureCreatedEvent, ExposureCreatedInfo, ExposureCreatedNotification, string>(cancellationToken).ConfigureAwait(false);
            await this.StopMediationAsync<TempImportFilesAvailableEvent, TempImportPath, TempImportFilesAvailableNotification, string>(cancellationToken).ConfigureAwait(false);
        }

        internal void OnMediaImportedNotificationReceived(object sender, NotificationEventArgs<MediaImportedNotification, string> notificationEventArgs)
        {
            var addressedNotificationDto = notificationEventArgs.NotificationDto;
            // Any ClientGuid other than NotificationScope.GlobalInstanceGuid counts as a
            // notification from another station.
            var notificationMessageWasSentFromOtherStation = addressedNotificationDto.ClientGuid != NotificationScope.GlobalInstanceGuid;
            // string.Equals is ordinal and case-sensitive, so a machine named WS01 and a
            // RequestingStation of ws01 compare unequal and the request counts as remote; a null
            // RequestingStation also counts as remote.
            var requestWasSentFromOtherStation = !Environment.MachineName.Equals(addressedNotificationDto.RequestingStation);
            // The trigger only records whether the subscription that delivered this notification
            // was scoped to a patient; it does not filter anything here.
            var eventTrigger = notificationEventArgs.SubscribedPatientGuid.HasValue ? SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription;
            _logger.Info($"Received MediaImportedNotification for patient {addressedNotificationDto.PatientGuid}; order was sent from other station: {requestWasSentFromOtherStation}; notification was sent from other station: {notificationMessageWasSentFromOtherStation}, MediaInfos: {string.Join(", ", addressedNotificationDto.MediaInfos)}, eventTrigger: {eventTrigger}");
            // A snapshot is requested only for requests made on this machine, and the call passes
            // a literal true. Unlike the exposure handler, this call has no try/catch, so an
            // exception here stops the event from being published.
            if (!requestWasSentFromOtherStation) _mediaManager?.OnMediaImported_CreateSnapshotIfNecessary(true, addressedNotificationDto.MediaInfos);
            // The payload carries both station flags, so subscribers can tell local requests from
            // remote ones.
            var mediaImportInfo = new MediaImportInfo(notificationMessageWasSentFromOtherStation, requestWasSentFromOtherStation, addressedNotificationDto.MediaInfos, addressedNotificationDto.WasBackgroundImport, addressedNotificationDto.PatientGuid, eventTrigger);
            _eventAggregator.GetEvent<MediaImportedEvent>().Publish(mediaImportInfo);
        }
        /// <summary>
        /// Follows the same steps as the media-imported handler, but publishes a
        /// MediaAcquisitionInfo on AcquisitionCompletedEvent.
        /// </summary>
        internal void OnAcquisitionCompletedNotificationReceived(object sender, NotificationEventArgs<AcquisitionCompletedNotification, string> notificationEventArgs)
        {
            var addressedNotificationDto = notificationEventArgs.NotificationDto;
            var notificationMessageWasSentFromOtherStation = addressedNotificationDto.ClientGuid != NotificationScope.GlobalInstanceGuid;
            var requestWasSentFromOtherStation = !Environment.MachineName.Equals(addressedNotificationDto.RequestingStation);
            var eventTrigger = notificationEventArgs.SubscribedPatientGuid.HasValue ? SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription;
            // The label says isExplicitlyTriggered, but the value logged is the
            // SelectiveEventTrigger chosen above.
            _logger.Info($"Received AcquisitionCompletedNotification for patient {addressedNotificationDto.PatientGuid}; order was sent from other station: {requestWasSentFromOtherStation}; notification was sent from other station: {notificationMessageWasSentFromOtherStation}, MediaInfos: {string.Join(", ", addressedNotificationDto.MediaInfos)}, isExplicitlyTriggered: {eventTrigger}");
            if (!requestWasSentFromOtherStation) _mediaManager?.OnMediaImported_CreateSnapshotIfNecessary(true, addressedNotificationDto.MediaInfos);
            var mediaAcquisitionInfo = new MediaAcquisitionInfo(notificationMessageWasSentFromOtherStation, requestWasSentFromOtherStation, addressedNotificationDto.MediaInfos, addressedNotificationDto.WasBackgroundImport, addressedNotificationDto.PatientGuid, eventTrigger);
            _eventAggregator.GetEvent<AcquisitionCompletedEvent>().Publish(mediaAcquisitionInfo);
        }
        internal void OnExposureCreatedNotificationReceived(object sender, NotificationEventArgs<ExposureCreatedNotification, string> notificationEventArgs)
        {
            var addressedNotificationDto = notificationEventArgs.NotificationDto;
            var requestWasSentFromOtherStation = !Environment.MachineName.Equals(addressedNotificationDto.RequestingStation);
            var notificationMessageWasSentFromOtherStation = addressedNotificationDto.ClientGuid != NotificationScope.GlobalInstanceGuid;
            var eventTrigger = notificationEventArgs.SubscribedPatientGuid.HasValue ? SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription;
            _logger.Info($"Received ExposureCreatedNotification for patient {addressedNotificationDto.PatientGuid}; order was sent from other station: {requestWasSentFromOtherStation}; notification was sent from other station: {notificationMessageWasSentFromOtherStation}; MediaInfos: {string.Join(", ", addressedNotificationDto.MediaInfos)}, trackingID = {notificationEventArgs.TrackingId}, eventTrigger: {eventTrigger}");
            try
            {
                // The first argument is the flag itself, which is always false inside this branch,
                // whereas the other two handlers pass true.
                if (!requestWasSentFromOtherStation) _mediaManager?.OnMediaImported_CreateSnapshotIfNecessary(requestWasSentFromOtherStation, addressedNotificationDto.MediaInfos);
            }
            catch (Exception ex)
            {
                // The snapshot failure is only logged, so the exposure event below is still
                // published.
                _logger.Error(ex);
            }
            // The billing-relevant media are copied into a list before they go into the payload.
            var billingRelevantMedia = addressedNotificationDto.BillingRelevantMediaInfos.ToList();
            // Instead of the request-origin flag, this payload carries the raw RequestingStation
            // name, together with the notification-origin flag.
            var exposureInfo = new ExposureCreatedInfo(billingRelevantMedia, addressedNotificationDto.MediaInfos, addressedNotificationDto.PatientGuid, addressedNotificationDto.RequestingStation, notificationMessageWasSentFromOtherStation, eventTrigger);
            _eventAggregator.GetEvent<ExposureCreatedEvent>().Publish(exposureInfo);
        }

        /// <summary>
        /// Works out no station origin and writes no log entry; it only wraps the folder path and
        /// publishes it.
        /// </summary>
        internal void OnTempImportFilesAvailableNotificationReceived(object sender, NotificationEventArgs<TempImportFilesAvailableNotification, string> notificationEventArgs)
        {
            _eventAggregator.GetEvent<TempImportFilesAvailableEvent>().Publish(new TempImportPath(notificationEventArgs.NotificationDto.FolderPath));
        }

        /// <summary>
        /// The base class calls this factory with a patient selection GUID, which is passed on to
        /// the request unchanged. All four factories use NotificationContext.PACSWeb and differ
        /// only in notification type and bound handler.
        /// </summary>
        private NotificationSubscriptionRequest<MediaImportedNotification, string> CreateMediaImportedSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<MediaImportedNotification>(NotificationContext.PACSWeb, OnMediaImportedNotificationReceived, patientSelectionGuid);
        }
        /// <summary>
        /// Binds acquisition-completed notifications to their handler.
        /// </summary>
        private NotificationSubscriptionRequest<AcquisitionCompletedNotification, string> CreateAcquisitionCompletedSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<AcquisitionCompletedNotification>(NotificationContext.PACSWeb, OnAcquisitionCompletedNotificationReceived, patientSelectionGuid);
        }
        /// <summary>
        /// Binds exposure-created notifications to their handler.
        /// </summary>
        private NotificationSubscriptionRequest<ExposureCreatedNotification, string> CreateExposureCreatedSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<ExposureCreatedNotification>(NotificationContext.PACSWeb, OnExposureCreatedNotificationReceived, patientSelectionGuid);
        }
        /// <summary>
        /// Binds temp-import-files notifications to the handler that publishes only the folder
        /// path.
        /// </summary>
        private NotificationSubscriptionRequest<TempImportFilesAvailableNotification, string> CreateTempImportFilesAvailableSubscriptionRequest(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<TempImportFilesAvailableNotification>(NotificationContext.PACSWeb, OnTempImportFilesAvailableNotificationReceived, patientSelectionGuid);
        }
    }
}
