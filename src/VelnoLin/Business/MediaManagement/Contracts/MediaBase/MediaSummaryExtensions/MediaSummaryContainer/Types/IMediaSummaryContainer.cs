/*
 * Base contract for summary containers: each carries its ContainerInfo and a shared context, and
 * can list the media summaries it holds.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IMediaSummaryContainer
    {
        ContainerInfo Info { get; }

        IContainerContext ContainerContext { get; }

        IEnumerable<IMediaSummary> GetContainingSummaries();
    }
}
