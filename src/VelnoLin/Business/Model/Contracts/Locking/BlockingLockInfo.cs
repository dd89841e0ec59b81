using System;
using System.Runtime.Serialization;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Provides information about locks, that are blocking another.
    /// </summary>
    [DataContract]
    public sealed class BlockingLockInfo
    {
        /// <summary>
        /// Empty Guid is the default, and the lock-failed message builder drops entries with an
        /// empty InstanceId from the listed objects.
        /// </summary>
        [DataMember]
        public Guid InstanceId { get; set; } = System.Guid.Empty;

        [DataMember]
        public string ClientName { get; set; } = string.Empty;

        [DataMember]
        public string ProcessName { get; set; } = string.Empty;

        [DataMember]
        public string LockManagerName { get; set; } = string.Empty;

        public BlockingLockInfo()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BlockingLockInfo"/> class.
        /// </summary>
        /// <param name="instanceId">The instance id of the lock.</param>
        /// <param name="clientName">The client name of the lock.</param>
        /// <param name="processName">The process name of the lock.</param>
        /// <param name="lockManagerName">The lock manager name of the lock.</param>
        /// <param name="level">The level of the lock.</param>
        public BlockingLockInfo(Guid instanceId, string clientName, string processName, string lockManagerName, LockLevel level)
        {
            InstanceId = instanceId;
            // Null or whitespace names become empty strings, so readers never see null from this
            // constructor.
            ClientName = string.IsNullOrWhiteSpace(clientName) ? string.Empty : clientName;
            ProcessName = string.IsNullOrWhiteSpace(processName) ? string.Empty : processName;
            LockManagerName = string.IsNullOrWhiteSpace(lockManagerName) ? string.Empty : lockManagerName;
            Level = level;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BlockingLockInfo"/> class.
        /// </summary>
        /// <param name="instanceId">The instance id of the lock.</param>
        /// <param name="formattedName">The formatted name of the lock.</param>
        /// <param name="level">The level of the lock.</param>
        public BlockingLockInfo(Guid instanceId, string formattedName, LockLevel level)
        {
            InstanceId = instanceId;
            string clientName;
            string processName;
            string lockerName;
            // Splits on the "::=" separator; missing parts come back empty, so "PC1::=App" gives
            // client "PC1", process "App" and an empty lock manager name.
            LockerDefinitions.ParseFormattedName(formattedName, out clientName, out processName, out lockerName);
            ClientName = clientName;
            ProcessName = processName;
            LockManagerName = lockerName;
            Level = level;
        }

        /// <summary>
        /// Gets the level of the blocking lock.
        /// </summary>
        [DataMember]
        public LockLevel Level { get; set; }

        /// <summary>
        /// Returns a formatted <see cref="string"/> that contains all information about the locker info, formatted in a single string.
        /// </summary>
        /// <returns>A <see cref="string"/> with all locker info contents.</returns>
        public override string ToString()
        {
            // Layout is id=>client::=process::=manager=>level. Only the middle part round-trips
            // through ParseFormattedName; the id and level are joined with "=>" and are not split
            // off there.
            return string.Format("{0}", InstanceId) +
                   LockerDefinitions.DefaultNameReferenceSymbol + ClientName +
                   LockerDefinitions.DefaultNamePatternSeparator + ProcessName +
                   LockerDefinitions.DefaultNamePatternSeparator + LockManagerName +
                   LockerDefinitions.DefaultNameReferenceSymbol + string.Format("{0}", Level);
        }
    }
}
