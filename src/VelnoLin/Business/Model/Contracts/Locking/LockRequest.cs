using System;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Represents a request to a locker requesting a lock.
    /// </summary>
    public class LockRequest
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LockRequest"/> class.
        /// </summary>
        /// <param name="id">The id of the lock request.</param>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="level">The level of the lock.</param>
        /// <param name="lockType">Defines what type of lock should be obtained.</param>
        /// <param name="patientGuid">The patient guid of the patient associated to the patient-related lock.</param>
        public LockRequest(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid)
        {
            // Uses the caller's id, so a request can be matched to an existing identifier; the
            // other constructor generates a fresh one.
            Id = id;
            InstanceId = instanceId;
            Level = level;
            LockType = lockType;
            // Null means the lock is not tied to a patient.
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockRequest"/> class.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="level">The level of the lock.</param>
        /// <param name="lockType">Defines what type of lock should be obtained.</param>
        /// <param name="patientGuid">The patient guid of the patient associated to the patient-related lock.</param>
        public LockRequest(Guid instanceId, LockLevel level, LockType lockType = LockType.Media, Guid? patientGuid = null)
        {
            // Each call creates a new id, so two requests built with equal arguments are still
            // distinct.
            Id = System.Guid.NewGuid();
            InstanceId = instanceId;
            Level = level;
            LockType = lockType;
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// Gets the id of this lock request.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Gets the instance id of the lock request.
        /// </summary>
        public Guid InstanceId { get; }

        /// <summary>
        /// Gets the level of the lock.
        /// </summary>
        public LockLevel Level { get; }

        /// <summary>
        /// Gets what type of lock should be obtained.
        /// </summary>
        public LockType LockType { get; }

        /// <summary>
        /// Gets the patient guid of the patient associated to the patient-related lock.
        /// </summary>
        public Guid? PatientGuid { get; }
    }
}
