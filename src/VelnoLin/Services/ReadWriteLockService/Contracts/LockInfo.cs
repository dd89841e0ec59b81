using System;
using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// A lock held at the lock service: the request it was taken with and its owner, the registered
    /// name of the holding lock manager.
    /// </summary>
    [DataContract]
    public class LockInfo
    {
        /// <summary>
        /// For the JSON of lock notifications, which is read through this constructor.
        /// </summary>
        public LockInfo()
        {
        }

        public LockInfo(LockRequest request, string owner)
        {
            Id = request.Id;
            InstanceId = request.InstanceId;
            Level = request.Level;
            LockType = request.LockType;
            PatientGuid = request.PatientGuid;
            Owner = owner;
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

        [DataMember]
        public string Owner { get; set; }
    }
}
