using System;
using Evvovik.MediaStorage;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// An abstract container for extension export models.
	/// </summary>
	public abstract class ExtensionModelBag : UnlockableMedia
	{
		/// <summary>
		/// Prevents any other types from extending the bag.
		/// </summary>
		protected ExtensionModelBag()
		{
		}
	}

	/// <summary>
	/// A generic container for extension export models.
	/// </summary>
	/// <typeparam name="TModel">The type of the extension's export model.</typeparam>
	/// <seealso cref="ExtensionModelBag" />
	public sealed class ExtensionModelBag<TModel> : ExtensionModelBag
	{
		/// <summary>
		/// Set once at construction; DeleteMedia calls it every time it is invoked.
		/// </summary>
		private readonly Action _delete;
		/// <summary>
		/// Null until EnableUnlockMedia assigns it, and cleared again after the first release.
		/// </summary>
		private Action _unlock;

		internal ExtensionModelBag(TModel payload, ExtensionMediaInfo mediaInfo, Action delete)
		{
			_delete = delete;
			Payload = payload;
			MediaInfo = mediaInfo;
		}

		/// <summary>
		/// Gets a refrence to the data-bag payload defined by the extension.
		/// </summary>
		public TModel Payload { get; private set; }

		/// <summary>
		/// Gets the information related to the bag.
		/// </summary>
		public ExtensionMediaInfo MediaInfo { get; private set; }

		/// <summary>
		/// Releases the lock acquired for the export of the <see cref="Payload"/>.
		/// </summary>
		public void ReleaseLock()
		{
			// Locking and clearing the delegate makes the release run at most once, even when
			// several threads call it.
			lock (this)
			{
				if (_unlock == null)
				{
					return;
				}
				_unlock();
				_unlock = null;
			}
		}

		/// <summary>
		/// Deletes the current media through the legacy data access API.
		/// </summary>
		public void DeleteMedia()
		{
			_delete();
		}

		/// <summary>
		/// Sets the locking <see cref="Action"/> which should be called to unlock the media after some media operation has been conducted. 
		/// </summary>
		/// <param name="unlock">The unlock delegate which shall be enabled.</param>
		internal override void EnableUnlockMedia(Action unlock)
		{
			if (_unlock != null)
			{
				// Assigning a second unlock delegate would lose the first lock, so the call throws
				// instead of overwriting it.
				throw new Exception("The extension bag instance has already an unlock method assigned.");
			}
			_unlock = unlock;
		}
	}
}
