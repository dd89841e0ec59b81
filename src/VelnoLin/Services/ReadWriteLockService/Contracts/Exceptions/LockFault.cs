using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions
{
    /// <summary>
    /// Detail of the fault with which the lock service refuses an acquisition: the other clients'
    /// locks that block it.
    /// </summary>
    [DataContract]
    public class LockFault
    {
        public LockFault(LockInfo[] blockingLocks)
        {
            BlockingLocks = blockingLocks;
        }

        [DataMember]
        public LockInfo[] BlockingLocks { get; set; }
    }
}
