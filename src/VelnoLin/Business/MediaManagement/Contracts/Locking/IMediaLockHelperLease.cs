/*
 * Disposable lease for one media lock, reporting success and its anchor GUID.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Locking
{
    public interface IMediaLockHelperLease : IDisposable
    {
        bool WasSuccessful { get; }

        Guid Anchor { get; }
    }
}
