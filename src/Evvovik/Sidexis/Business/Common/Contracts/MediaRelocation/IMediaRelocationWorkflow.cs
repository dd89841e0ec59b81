using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation
{
    /// <summary>
    /// Makes media available in the local database before it is used.
    /// </summary>
    public interface IMediaRelocationWorkflow
    {
        /// <summary>
        /// This will check if the media is accessible locally in the db and try to make it accessible (if needed) 
        /// </summary>
        /// <param name="media">Mediamodels you want to process</param>
        /// <returns>an IReadOnlyCollection<T> will all MediaSummContainers that are accessible after the function call</returns>
        IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(IReadOnlyCollection<IMediaSummaryContainer> media);
    }
}
