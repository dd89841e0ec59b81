/*
 * WCF contract for session-keyed locks on string resource names. Acquire and renew each have
 * unsafe and safe forms, and only acquire takes a friendly name and a force flag.
 */
using System.ServiceModel;

namespace VelnoLin.Services.LockingService.Contracts.Service
{
    [ServiceContract]
    public interface ILockingService
    {
        [OperationContract]
        AcquisitionResult[] AcquireUnsafe(string sessionId, string[] resourceNames, string friendlyName, bool force);

        [OperationContract]
        AcquisitionResult[] AcquireSafe(string sessionId, string[] resourceNames, string friendlyName, bool force);

        [OperationContract]
        AcquisitionResult[] RenewUnsafe(string sessionId, string[] resourceNames);

        [OperationContract]
        AcquisitionResult[] RenewSafe(string sessionId, string[] resourceNames);

        [OperationContract]
        void Release(string sessionId, string[] resourceNames);

        /// <summary>
        /// Takes no session id, so the result does not depend on the caller.
        /// </summary>
        [OperationContract]
        ResourceDto[] GetLocks();
    }
}
