/*
 * Pairs a queued notification with the time it was added, and Session returns only the
 * notification object.
 */
using System;

namespace VelnoLin.Services.NotificationService.Common
{
    internal class NotificationItem
    {
        internal NotificationItem(object notification, DateTime timeStamp)
        {
            TimeStamp = timeStamp;
            Notification = notification;
        }

        public DateTime TimeStamp { get; }
        public object Notification { get; }
    }
}
