using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Call this before loading or importing so an oversized request is rejected up front instead
    /// of failing halfway through.
    /// </summary>
    public interface IMediaWorkflowMemoryChecker
    {
        /// <summary>
        /// Checks if there is enough memory available to bring the given media object into a workspace.
        /// </summary>
        /// <param name="mediaBaseModel">Media object to be loaded.</param>
        /// <returns>True if there is enough memory available, otherwise false.</returns>
        bool IsEnoughMemoryAvailableToDisplayMedia(IMediaSummaryContainer mediaBaseModel);

        /// <summary>
        /// Checks if there is enough memory available to bring the given media objects into a workspace.
        /// </summary>
        /// <param name="mediaBaseModels">Media objects to be loaded.</param>
        /// <returns>True if there is enough memory available, otherwise false.</returns>
        bool IsEnoughMemoryAvailableToDisplayMedia(IList<IMediaSummaryContainer> mediaBaseModels);

        /// <summary>
        /// Takes the raw byte size because imported media has no summary container yet.
        /// </summary>
        bool IsEnoughMemoryAvailableToImportMedia(long rawMediaSizeInBytes);
    }
}
