using System;

namespace VelnoLin.Services.NotificationService.Contracts
{
    /// <summary>
    /// Sends notifications to every client of the notification service.
    /// </summary>
    public interface INotificationSender
    {
        /// <summary>
        /// Identifies this sender.
        /// </summary>
        Guid ClientGuid { get; }

        void Inform(object notification);
    }
}
