using System;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// What goes over the notification service for a published notification: the notification
    /// itself, its category (as text), the patient it concerns and the ClientGuid of the publisher.
    /// </summary>
    public class NotificationMessage
    {
        public object Notification { get; set; }

        public string Category { get; set; }

        public Guid? PatientGuid { get; set; }

        public Guid? TrackingId { get; set; }
    }
}
