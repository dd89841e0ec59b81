using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions
{
    /// <summary>
    /// Resolves the media summary container whose representative is a given media model. One
    /// overload takes the model itself, the other only its identifying guid.
    /// </summary>
    public interface IMediaBaseModelToSummaryHelper
    {
        /// <summary>
        /// Gets the media summary container for <paramref name="context"/>.
        /// </summary>
        /// <returns>Returns <see cref="IMediaSummaryContainer"/></returns>
        IMediaSummaryContainer GetMediaContainerForRepresentative(IMediaBaseModel context);

        /// <summary>
        /// Gets the media summary container for the <see cref="IMediaBaseModel"/> that is identified with <paramref name="mediaGuid"/>.
        /// </summary>
        /// <returns>Returns <see cref="IMediaSummaryContainer"/></returns>
        IMediaSummaryContainer GetMediaContainerForRepresentative(Guid mediaGuid);
    }
}
