namespace VelnoLin.Data.Notifications.Dto.V1.User
{
    /// <summary>
    /// Tells that users were added, changed or removed; the receivers read the list again.
    /// </summary>
    public class UserListChangedNotification
    {
    }
}
