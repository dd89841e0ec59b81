/*
 * Read-only pair of a resource Guid and the mode it was locked in; ILockManager.GetLocks returns
 * these.
 */
using System;

namespace VelnoLin.Services.LockingService.Contracts.Client
{
    public class AcquiredLock
    {
        public AcquiredLock(Guid resourceGuid, AcquisitionMode acquisitionMode)
        {
            ResourceGuid = resourceGuid;
            AcquisitionMode = acquisitionMode;
        }

        /// <summary>
        /// Both properties can be set only through the constructor.
        /// </summary>
        public Guid ResourceGuid { get; private set; }
        public AcquisitionMode AcquisitionMode { get; private set; }

    }
}
