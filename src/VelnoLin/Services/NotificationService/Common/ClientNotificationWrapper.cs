/*
 * Carries an already-serialized notification string so that it goes back to clients unchanged.
 */
namespace VelnoLin.Services.NotificationService.Common
{
    public class ClientNotificationWrapper
    {
        public ClientNotificationWrapper(string innerNotification)
        {
            InnerNotification = innerNotification;
        }

        public string InnerNotification { get; }
    }
}
