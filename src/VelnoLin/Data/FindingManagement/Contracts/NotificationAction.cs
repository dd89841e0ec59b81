namespace VelnoLin.Data.FindingManagement.Contracts
{
    /// <summary>
    /// Action of the notification
    /// </summary>
    public enum NotificationAction
    {
        /// <summary>
        /// Order sets the underlying values, so keep new members last.
        /// </summary>
        Created,
        Modified,
        Deleted
    }
}
