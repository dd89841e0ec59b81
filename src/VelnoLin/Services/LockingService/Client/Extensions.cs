using System;

namespace VelnoLin.Services.LockingService.Client
{
	/// <summary>
	/// Reference helper used for convenient handling of weak references to source objects
	/// </summary>
	internal static class Extensions
	{
		/// <summary>
		/// Extracts target instance from the weak reference
		/// </summary>
		public static T TryGetTargetEx<T>(this WeakReference<T> weakReference) where T : class
		{
			T result;
			// The return value is ignored; the out value is null when the target was collected, so
			// callers test for null.
			weakReference.TryGetTarget(out result);
			return result;
		}
	}
}
