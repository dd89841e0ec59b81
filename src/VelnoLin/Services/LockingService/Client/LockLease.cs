using VelnoLin.Services.LockingService.Contracts.Client;

namespace VelnoLin.Services.LockingService.Client
{
    /// <summary>
    /// Thread-nonsafe "bridge" class incorporating list of different individual leases (same client/same session) for a given resource name
    /// </summary>
    internal class LockLease : ILockLease
    {
        public LockLease(bool isSafeLease)
        {
			// Fixed at creation; a lease cannot change level, so a different level needs a new
			// lease.
			IsSafeLease = isSafeLease;
        }

	    /// <summary>
	    /// True, if the registered lease is "safe".
	    /// </summary>
	    public bool IsSafeLease { get; private set; }
    }
}
