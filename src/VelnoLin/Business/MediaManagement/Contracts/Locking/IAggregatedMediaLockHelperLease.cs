/*
 * Disposable result of locking several media at once, exposing an overall success flag and the
 * individual leases.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Locking
{
    public interface IAggregatedMediaLockHelperLease : IDisposable
    {
        bool WasSuccessful { get; }

        IReadOnlyCollection<IMediaLockHelperLease> Leases { get; }
    }
}
