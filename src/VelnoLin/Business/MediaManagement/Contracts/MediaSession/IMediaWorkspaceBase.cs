using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
	/// <summary>
	/// Represents a workspace for selecting medias.
	/// </summary>
	/// <inheritdoc cref="IDomainService" />
	public interface IMediaWorkspaceBase : IDomainService
	{
		/// <summary>
		/// Gets the tree representing all the registered medias.
		/// </summary>
		IImageNode RegisteredMediaTree { get; }
		/// <summary>
		/// Finds the media node associated with the specified GUID.
		/// </summary>
		/// <param name="guid">The GUID of the media.</param>
		/// <returns>The media node with the specified GUID.</returns>
		IImageNode FindMediaByGuid(Guid guid);
	}
}
