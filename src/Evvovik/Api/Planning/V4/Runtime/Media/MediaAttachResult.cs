using System;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
	/// <summary>
	/// Represents the outcome of a media attach method to a workspace.
	/// </summary>
	public class MediaAttachResult
	{
		/// <summary>
		/// The delegate comes from the host; this class never checks it for null and does not track
		/// whether it has already run.
		/// </summary>
		private readonly Action _releaseLocks;

		internal MediaAttachResult(ExtensionMediaInfo mediaInfo, Action releaseLocks)
		{
			_releaseLocks = releaseLocks;
			MediaInfo = mediaInfo;
		}

		/// <summary>
		/// The newly created extension media infos.
		/// </summary>
		public ExtensionMediaInfo MediaInfo { get; private set; }

		/// <summary>
		/// Releases the locks used to create extension data bags.
		/// </summary>
		public void ReleaseLock()
		{
			// Each call invokes the delegate again; unlike ExtensionModelBag.ReleaseLock, there is
			// no guard against a second release.
			_releaseLocks();
		}
	}
}
