using System;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// A marker type for media information objects which allow to explicitly unlock a media after an export operation has been completed. 
	/// </summary>
	public abstract class UnlockableMedia
	{
		/// <summary>
		/// Sets the locking <see cref="Action"/> which should be called to unlock the media after some media operation has been conducted. 
		/// </summary>
		/// <param name="unlock">The unlock delegate which shall be enabled.</param>
		internal abstract void EnableUnlockMedia(Action unlock);
	}
}
