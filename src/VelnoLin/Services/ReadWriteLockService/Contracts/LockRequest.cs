using System;
using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// One lock asked for: the object (InstanceId) and the level. Id names the lock, so that the same
    /// request releases it again; acquiring a request that the client already holds changes nothing.
    /// </summary>
    [DataContract]
    public class LockRequest
    {
        public LockRequest(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid)
        {
            Id = id;
            InstanceId = instanceId;
            Level = level;
            LockType = lockType;
            PatientGuid = patientGuid;
        }

        public LockRequest(Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid = null)
            : this(Guid.NewGuid(), instanceId, level, lockType, patientGuid)
        {
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public LockLevel Level { get; set; }

        [DataMember]
        public LockType LockType { get; set; }

        [DataMember]
        public Guid? PatientGuid { get; set; }

        /// <summary>
        /// The level, as failure texts name a request ("an exclusive lock for ...").
        /// </summary>
        public override string ToString()
        {
            return Level.ToString();
        }
    }
}
