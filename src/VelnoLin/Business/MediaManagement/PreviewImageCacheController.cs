/*
 * Forwards server notifications about changed preview images into the local event aggregator. The
 * constructor registers the notification type with the notification manager. StartAsync hands the
 * base mediation a subscription creator, which builds category subscriptions on the server
 * messaging hub. For each notification received, the cached preview file is invalidated and then a
 * PreviewImageChangedEvent is published. StopAsync ends the mediation using the same four type
 * arguments.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.EventBridge;
using VelnoLin.Data.Notifications.Dto.V1.Images;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Services.Notifications.EventBridge;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.MediaManagement
{
    /// @cond PRIVATE
    public class PreviewImageCacheController : EventBridgeBase, IPreviewImageCacheController
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IImageRepoCacheController _imageRepoCacheController;
        private readonly ILogger _logger;

        public PreviewImageCacheController(IFenterixEventAggregator eventAggregator,
                                           IImageRepoCacheController imageRepoCacheController,
                                           INotificationManager notificationManager,
                                           INotificationReceivingManager notificationReceivingManager,
                                           ILoggerService loggerService)
            : base(notificationReceivingManager)
        {
            _eventAggregator = eventAggregator;
            _imageRepoCacheController = imageRepoCacheController;
            // The logger is obtained for the runtime type, so a derived class logs under its own
            // type name.
            _logger = loggerService.GetLogger(GetType());

            // Registration happens at construction, before any StartAsync call can subscribe to
            // this notification type.
            notificationManager.RegisterNotificationType(typeof(PreviewImageChangedNotification));
        }

        public override async Task StartAsync(CancellationToken cancellationToken = default)
        {
            // The four type arguments must line up with the ones in StopAsync so that both calls
            // address the same event, args, notification and category types.
            await StartMediationAsync<PreviewImageChangedEvent, PreviewImageChangedArgs, PreviewImageChangedNotification, string>(
                PreviewImageChangedSubscriptionCreator,
                cancellationToken).ConfigureAwait(false);
        }

        public override async Task StopAsync(CancellationToken cancellationToken = default)
        {
            await StopMediationAsync<PreviewImageChangedEvent, PreviewImageChangedArgs, PreviewImageChangedNotification, string>(cancellationToken).ConfigureAwait(false);
        }

        private void OnPreviewImageChangedNotificationReceived(object sender, NotificationEventArgs<PreviewImageChangedNotification, string> previewNotificationArgs)
        {
            _logger.Debug($"OnPreviewImageChangedNotificationReceived: {previewNotificationArgs.NotificationDto.PatientGuid}, {previewNotificationArgs.NotificationDto.MediaGuid}, {previewNotificationArgs.NotificationDto.PreviewFilePath}");

            // Invalidation runs before publishing, so handlers that reload the preview in response
            // to the event do not read the stale cached image.
            _imageRepoCacheController.InvalidatePreviewImage(previewNotificationArgs.NotificationDto.PreviewFilePath);

            // The fourth argument is true only when the category is exactly "Created" (ordinal,
            // case-sensitive); "Updated" would give false. The trigger is patient-related when the
            // notification arrived through a subscription with a patient guid, and universal
            // otherwise.
            var previewImageChangedArgs =
                new PreviewImageChangedArgs(previewNotificationArgs.NotificationDto.PatientGuid,
                                            previewNotificationArgs.NotificationDto.MediaGuid,
                                            previewNotificationArgs.NotificationDto.PreviewFilePath,
                                            previewNotificationArgs.Category == "Created",
                                            previewNotificationArgs.SubscribedPatientGuid.HasValue ? SelectiveEventTrigger.PatientRelatedNotificationSubscription : SelectiveEventTrigger.UniversalNotificationSubscription);

            _eventAggregator.GetEvent<PreviewImageChangedEvent>().Publish(previewImageChangedArgs);
        }

        /// <summary>
        /// Invoked through the base mediation with the patient selection guid. The guid, possibly
        /// null, is passed into the request together with the handler above.
        /// </summary>
        private NotificationSubscriptionRequest<PreviewImageChangedNotification, string> PreviewImageChangedSubscriptionCreator(Guid? patientSelectionGuid)
        {
            return new CategoryNotificationSubscriptionRequest<PreviewImageChangedNotification>(
                NotificationContext.ServerMessagingHub,
                OnPreviewImageChangedNotificationReceived,
                patientSelectionGuid
            );
        }
    }
    /// @endcond
}
