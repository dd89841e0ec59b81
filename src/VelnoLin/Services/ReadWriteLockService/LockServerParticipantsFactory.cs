using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.ReadWriteLockService
{
    /// <summary>
    /// Creates the server side of the read-write lock service, as the server bootstrapper registers it.
    /// </summary>
    public static class LockServerParticipantsFactory
    {
        public static ILockService CreateLockService(ILoggerService loggerService, INotificationManager notificationManager, INotificationSendingManager notificationSendingManager)
        {
            notificationManager?.RegisterNotificationType(typeof(LockNotification));
            return new LockService(loggerService, notificationSendingManager);
        }
    }
}
