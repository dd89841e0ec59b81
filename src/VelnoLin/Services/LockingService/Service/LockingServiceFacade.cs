/*
 * Exposes the locking logic as one shared WCF service. Every call forwards to the single
 * LockingServiceLogic it was given, which runs each operation under its own lock. Resource names
 * are normalized first, so " Res " and "res" refer to the same lock.
 */
using System.Linq;
using VelnoLin.Services.LockingService.Contracts.Service;

namespace VelnoLin.Services.LockingService.Service
{
    /// <summary>
    /// WCF facade implementation wrapping functionality into service-level uniform WCF contract
    /// </summary>
    [System.ServiceModel.ServiceBehaviorAttribute(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple,
        InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class LockingServiceFacade : ILockingService
    {
        public LockingServiceFacade(LockingServiceLogic serviceLogic)
        {
            _serviceLogic = serviceLogic;
        }

        public AcquisitionResult[] AcquireUnsafe(string sessionId, string[] resourceNames, string friendlyName, bool force)
        {
            // The session ID is passed as the client ID, and ownership checks compare it exactly,
            // without normalization.
            return _serviceLogic.AcquireUnsafe(sessionId, resourceNames.Select(resourceName => resourceName.ToIdentifierString()).ToList(), friendlyName, force);
        }
        public AcquisitionResult[] AcquireSafe(string sessionId, string[] resourceNames, string friendlyName, bool force)
        {
            return _serviceLogic.AcquireSafe(sessionId, resourceNames.Select(resourceName => resourceName.ToIdentifierString()).ToList(), friendlyName, force);
        }

        public AcquisitionResult[] RenewUnsafe(string sessionId, string[] resourceNames)
        {
            return _serviceLogic.RenewUnsafe(sessionId, resourceNames.Select(resourceName => resourceName.ToIdentifierString()).ToList());
        }

        public AcquisitionResult[] RenewSafe(string sessionId, string[] resourceNames)
        {
            return _serviceLogic.RenewSafe(sessionId, resourceNames.Select(resourceName => resourceName.ToIdentifierString()).ToList());
        }

        public void Release(string clientId, string[] resourceNames)
        {
            // Only locks held by this client ID are removed; names held by other clients are left
            // untouched.
            _serviceLogic.Release(clientId, resourceNames.Select(resourceName => resourceName.ToIdentifierString()).ToList());
        }

        public ResourceDto[] GetLocks()
        {
            return _serviceLogic.GetLocks();
        }

        private readonly LockingServiceLogic _serviceLogic;
    }
}
