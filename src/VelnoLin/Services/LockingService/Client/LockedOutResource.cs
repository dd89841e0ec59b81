/*
 * Holds one lost lock's resource name and friendly name, which is null when the loss came from a
 * failed refresh pass.
 */
namespace VelnoLin.Services.LockingService.Client
{
	internal class LockedOutResource
	{
		private readonly string _handleResourceName;
		private readonly string _friendlyName;

		internal LockedOutResource(string handleResourceName, string friendlyName)
		{
			_handleResourceName = handleResourceName;
			_friendlyName = friendlyName;
		}

		internal string HandleResourceName => _handleResourceName;

		internal string FriendlyName => _friendlyName;
	}
}
