using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Tools.Extensions.Memory.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Contains information about the current workflow.
    /// Checks in advance, if there is enough memory available to fulfill the current workflow, and shows a warning when there is not enough memory avaliable anymore.
    /// </summary>
    public class MediaWorkflowMemoryChecker : IMediaWorkflowMemoryChecker
    {
        private readonly IMemoryInfo _memoryInfo;
        private readonly IMediaSessionManager _mediaSessionManager;

        public MediaWorkflowMemoryChecker(IMemoryInfo memoryInfo, IMediaSessionManager mediaSessionManager)
        {
            _memoryInfo = memoryInfo;
            _mediaSessionManager = mediaSessionManager;
        }

        /// <inheritdoc />
        public bool IsEnoughMemoryAvailableToDisplayMedia(IMediaSummaryContainer mediaBaseModel) => IsEnoughMemoryAvailableToDisplayMedia(new List<IMediaSummaryContainer> { mediaBaseModel });

        /// <inheritdoc />
        public bool IsEnoughMemoryAvailableToDisplayMedia(IList<IMediaSummaryContainer> mediaBaseModels)
        {
            // The cost is the extra memory the current session would need to add these media, not
            // their total size. Calling this may create a session when none exists yet.
            var calculateMemoryNeeded = _mediaSessionManager.GetOrCreateCurrentMediaSession().CalcTryAddMediaMemCost(mediaBaseModels).CalculateTotalMemCost();

            if (_memoryInfo.IsMemoryAvailable(calculateMemoryNeeded))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public bool IsEnoughMemoryAvailableToImportMedia(long rawMediaSizeInBytes)
        {
            // Importing reserves three times the raw size, so 200 MB of raw media has to fit in
            // 600 MB of free memory. Very large sizes overflow long and wrap around.
            var importingMediaMemoryNeeds = rawMediaSizeInBytes * 3;

            // A negative raw size gives a negative product, and the cast turns it into a huge
            // ulong instead of zero.
            return _memoryInfo.IsMemoryAvailable((ulong)importingMediaMemoryNeeds);
        }
    }
}
