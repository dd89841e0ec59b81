/*
 * Defines a disposable token for exclusive render-engine access, plus a guard that throws
 * InvalidOperationException naming the caller when the token is null or its lock was not taken.
 */
using System;

namespace Evvovik.Quatato.Visualization.Rendering
{
    public interface IRenderEngineLock : IDisposable
    {
        bool LockTaken { get; }
    }

	public static class IRenderEngineLockExtensions
	{
		public static void AssertLockIsTaken(this IRenderEngineLock engineLockToken, string methodName)
		{
			if (engineLockToken == null || !engineLockToken.LockTaken)
			{
				throw new InvalidOperationException(methodName + " called without acquired exclusive access lock!");
			}
		}
	}
}
