using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Locking;
using HiddenLockInfo = VelnoLin.Services.ReadWriteLockService.Contracts.LockInfo;
using HiddenLockLevel = VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel;
using HiddenLockOwnerScope = VelnoLin.Services.ReadWriteLockService.Contracts.LockOwnerScope;
using HiddenLockRequest = VelnoLin.Services.ReadWriteLockService.Contracts.LockRequest;
using HiddenLockType = VelnoLin.Services.ReadWriteLockService.Contracts.LockType;

namespace VelnoLin.Business.Model.Locking
{
    /// <summary>
    /// Converts the locker's lock requests and infos to and from those of the read-write lock
    /// service, whose level, type and owner scope enumerations have the same members and values.
    /// </summary>
    internal static class LockingExtensions
    {
        public static HiddenLockRequest ToHiddenLockRequest(this LockRequest lockRequest)
        {
            return new HiddenLockRequest(lockRequest.Id, lockRequest.InstanceId, (HiddenLockLevel)lockRequest.Level, (HiddenLockType)lockRequest.LockType, lockRequest.PatientGuid);
        }

        public static HiddenLockOwnerScope ToHiddenLockOwnerScope(this LockOwnerScope lockOwnerScope)
        {
            return (HiddenLockOwnerScope)lockOwnerScope;
        }

        public static LockLevel ToLockLevel(this HiddenLockLevel lockLevel)
        {
            return (LockLevel)lockLevel;
        }

        public static IEnumerable<ILockInfo> ToLockInfoEnumerable(this IEnumerable<HiddenLockInfo> lockInfos)
        {
            return lockInfos.Select(lockInfo => (ILockInfo)new LockInfo(lockInfo));
        }

        public static LockRequest ToLockRequest(this ILockInfo lockInfo)
        {
            return new LockRequest(lockInfo.Id, lockInfo.InstanceId, lockInfo.Level, lockInfo.LockType, lockInfo.PatientGuid);
        }

        public static IEnumerable<LockRequest> ToLockRequestEnumerable(this IEnumerable<ILockInfo> lockInfos)
        {
            return lockInfos.Select(lockInfo => lockInfo.ToLockRequest());
        }

        /// <summary>
        /// The message, then one line a request: "object guid: level (type)".
        /// </summary>
        public static string Dump(this IEnumerable<LockRequest> lockRequests, string msg)
        {
            return lockRequests.Aggregate(msg, (text, request) => text + Environment.NewLine + $"{request.InstanceId}: {request.Level} ({request.LockType})");
        }

        /// <summary>
        /// A held lock of the lock service as the locker hands it out.
        /// </summary>
        private sealed class LockInfo : ILockInfo
        {
            public LockInfo(HiddenLockInfo lockInfo)
            {
                Owner = lockInfo.Owner;
                Id = lockInfo.Id;
                InstanceId = lockInfo.InstanceId;
                Level = lockInfo.Level.ToLockLevel();
                LockType = (LockType)lockInfo.LockType;
                PatientGuid = lockInfo.PatientGuid;
            }

            public string Owner { get; }

            public Guid Id { get; }

            public Guid InstanceId { get; }

            public LockLevel Level { get; }

            public LockType LockType { get; }

            public Guid? PatientGuid { get; }
        }
    }
}
