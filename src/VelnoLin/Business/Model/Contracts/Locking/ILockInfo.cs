using System;
using System.Diagnostics.CodeAnalysis;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Holds informations about a lock, as returned by <see cref="ILocker.GetHeldLocks(System.Collections.Generic.IEnumerable{System.Guid},VelnoLin.Business.Model.Contracts.Locking.LockOwnerScope)"/> and <see cref="ILocker.GetHeldLocks(VelnoLin.Business.Model.Contracts.Locking.LockOwnerScope)"/>
    /// </summary>
    public interface ILockInfo
    {
        /// <summary>
        /// The owner, for semantics see <see cref="ILocker.Register"/> 
        /// </summary>
        string Owner { get; }

        /// <summary>
        /// The id
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// the instance id
        /// </summary>
        Guid InstanceId { get; }

        /// <summary>
        /// The <see cref="ILockInfo"/> that this lock is nested by
        /// </summary>
        LockLevel Level { get; }

        /// <summary>
        /// The type of the lock
        /// </summary>
        LockType LockType { get; }

        // <summary>
        /// Optional Patient GUID, <see langword="null"/> if not relevant.
        /// <para>
        /// Used only for lock reconnect to patient, where we need to reconnect master client GUID with patient Guid
        /// </para>
        /// <remarks>
        /// This is the maste GUID, locked by another client instnace. 
        /// Warning: This property holds the patient GUID for a special case (reconnect), but otherwise it should be <see langword="null"/>.
        /// </remarks>
        ///</summary>
        Guid? PatientGuid { get;  }
    }
}
