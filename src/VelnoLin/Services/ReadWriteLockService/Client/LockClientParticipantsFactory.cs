using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Client
{
    /// <summary>
    /// Creates the client side of the read-write lock service, as the bootstrapper registers it.
    /// </summary>
    public static class LockClientParticipantsFactory
    {
        public static ILockManager CreateLockManager(ILockService lockService, ILoggerService loggerService, INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager)
        {
            return new LockManager(lockService, loggerService, notificationManager, notificationReceivingManager);
        }
    }
}
