using System;
using System.ServiceModel;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The read-write lock service that the server hosts. A client registers under an id and a name
    /// and acquires and releases locks under that id; a refused acquisition comes back as a
    /// FaultException&lt;LockFault&gt;, a call with an unknown id as a FaultException&lt;ClientIdInvalidFault&gt;.
    /// </summary>
    [ServiceContract]
    public interface ILockService
    {
        [OperationContract]
        void Register(string clientId, string clientName);

        /// <summary>
        /// Removes the client and releases every lock it holds.
        /// </summary>
        [OperationContract]
        void Deregister(string clientId);

        /// <summary>
        /// Takes all of the requested locks or, if any is blocked, none.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(ClientIdInvalidFault))]
        void AcquireLocks(string clientId, LockRequest[] lockRequests);

        [OperationContract]
        [FaultContract(typeof(ClientIdInvalidFault))]
        void ReleaseLocks(string clientId, LockRequest[] lockRequests);

        /// <summary>
        /// The held locks of the given objects; all held locks if none are given.
        /// </summary>
        [OperationContract]
        LockInfo[] GetLocks(Guid[] instanceIds);
    }
}
