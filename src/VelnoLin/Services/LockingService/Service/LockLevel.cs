/*
 * Two lock levels in declared order, so Unsafe is 0 and Safe is 1.
 */
namespace VelnoLin.Services.LockingService.Service
{
	public enum LockLevel
	{
		Unsafe,
		Safe
	}
}
