using VelnoLin.Data.Dto;

namespace VelnoLin.Data.FindingManagement.Contracts
{
    /// <summary>
    /// Pairs a finding with the change that happened to it; both values are fixed at construction
    /// and never change afterwards.
    /// </summary>
    public class FindingNotification
    {
        public FindingNotification(FindingDto dto, NotificationAction notificationAction)
        {
            Dto = dto;
            NotificationAction = notificationAction;
        }

        /// <summary>
        /// Get data transfer object
        /// </summary>
        public FindingDto Dto { get; }

        /// <summary>
        /// Get notification action
        /// </summary>
        public NotificationAction NotificationAction { get; }
    }
}
