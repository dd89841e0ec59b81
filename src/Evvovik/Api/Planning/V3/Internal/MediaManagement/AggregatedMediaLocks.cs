/*
 * Holds the outcome of one lock attempt over a media model and its descendants: whether it
 * succeeded, the model the attempt started from, every GUID the attempt covered and the leases to
 * hand back on release.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Services.LockingService.Contracts.Client;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class AggregatedMediaLocks
    {
        /// <summary>
        /// Failed attempt: Success is false and the GUID, GUID list and lease properties keep their
        /// default values.
        /// </summary>
        public AggregatedMediaLocks()
        {
            Success = false;
        }

        /// <summary>
        /// Successful attempt: lockedMediaGuids includes the original model's GUID along with all
        /// its descendants.
        /// </summary>
        public AggregatedMediaLocks(Guid originalMediaGuid, IEnumerable<Guid> lockedMediaGuids, IEnumerable<ILockLease> leases)
        {
            Success = true;
            OriginalMediaGuid = originalMediaGuid;
            LockedMediaGuids = lockedMediaGuids;
            Leases = leases;
        }

        public bool Success { get; private set; }
        public Guid OriginalMediaGuid { get; private set; }
        public IEnumerable<Guid> LockedMediaGuids { get; private set; }
        public IEnumerable<ILockLease> Leases { get; private set; }
    }
}
