using System;

namespace VelnoLin.Services.Notifications.EventBridge
{
    /// <summary>
    /// A received notification, as handed to a subscription's handler.
    /// </summary>
    public class NotificationEventArgs<TNotification, TCategory> : EventArgs
    {
        public NotificationEventArgs(TNotification notificationDto, TCategory category, Guid? trackingId, Guid? subscribedPatientGuid)
        {
            NotificationDto = notificationDto;
            Category = category;
            TrackingId = trackingId;
            SubscribedPatientGuid = subscribedPatientGuid;
        }

        public TNotification NotificationDto { get; }

        public TCategory Category { get; }

        /// <summary>
        /// The ClientGuid of the notification manager of the client that published it, if known.
        /// </summary>
        public Guid? TrackingId { get; }

        /// <summary>
        /// The patient that the subscription was made for; null for a subscription to all patients.
        /// </summary>
        public Guid? SubscribedPatientGuid { get; }
    }
}
