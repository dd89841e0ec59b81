namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// Published by the lock service for every lock taken (Create) or given up (Delete), with the
    /// lock's patient; lock managers subscribe to it per patient.
    /// </summary>
    public class LockNotification
    {
        public LockNotification(LockInfo lockInfo)
        {
            LockInfo = lockInfo;
        }

        public LockInfo LockInfo { get; }
    }
}
