using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Reminder
{
    public class ReminderUpdatedNotification
    {
        public ReminderUpdatedNotification(Guid clientGuid)
        {
            ClientGuid = clientGuid;
        }

        /// <summary>
        /// The client that changed the reminders.
        /// </summary>
        public Guid ClientGuid { get; }
    }
}
